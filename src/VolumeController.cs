/*
 * Sets the attached AudioSource's volume from the game's SFX mute flag and 0–10 volume level. The
 * level is read when the component is enabled and again on Refresh.
 */
using UnityEngine;

public class VolumeController : MonoBehaviour
{
    AudioSource audiosource;
    float defaultAudio;
    float audioLevel;
    // Use this for initialization
    void Start()
    {
        
    }
    void OnEnable()
    {
        // This needs an AudioSource on the same object and looks it up again on every enable.
        audiosource = GetComponent<AudioSource>();
        defaultAudio = audiosource.volume;
        SetAudioLevel(GameParameter.Instance.SFXVolume);
    }
    public void SetAudioLevel(float volume)
    {
        // 0 when SFX is muted, else the 0-10 level divided by 10.
        if (GameParameter.Instance.SFXMute)
            audioLevel = 0;
        else
        {
            audioLevel = volume / 10.0f;
        }

        // The value replaces the source's volume rather than scaling it, so a level of 7 gives 0.7
        // whatever the volume was before.
        audiosource.volume = audioLevel;
    }
    public void Refresh()
    {
        SetAudioLevel(GameParameter.Instance.SFXVolume);
    }
}
