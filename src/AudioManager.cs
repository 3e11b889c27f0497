/*
 * Plays background music and sound effects by enum index into the music and sfx clip arrays,
 * following the mute and volume settings kept in GameParameter. Music loops on BGMAudio and
 * one-shot effects share SFXAudio. Pitched effects use one separate source, so each new one stops
 * the last.
 */
using UnityEngine;

public class AudioManager : Singleton<AudioManager>
{
    public AudioClip[] music;

    public AudioSource BGMAudio;
    public AudioSource SFXAudio;
    public AudioClip[] sfx = new AudioClip[(int)SFXType.MAX];
    public int BGMVolume = 5;

    public AudioSource sfxPitchAudioSource;

    public int PlayingIndex = -1;


    public void PlayRandomBGM()
    {
        // The int overload of Random.Range excludes its upper bound, so BOSS_1 itself is never
        // picked, only values from IN_GAME_1 up to just before it.
        int bgmType = Random.Range((int)BGMType.IN_GAME_1, (int)BGMType.BOSS_1);
        PlayBGM((BGMType)bgmType);
    }
    
    public void PlayBGM(BGMType type, bool IsRestart = false)
    {
        // Asking for the track already loaded does nothing unless IsRestart is true.
        if (!IsRestart && PlayingIndex == (int)type && BGMAudio.clip != null)
        {
            return;
        }

        if (BGMAudio.isPlaying)
        {
            BGMAudio.Stop();
        }

        PlayingIndex = (int)type;

        BGMAudio.clip = music[(int)type];
        BGMAudio.loop = true;

        // The component's 0 to 10 BGMVolume is copied into GameParameter and divided by 10, so the
        // default 5 plays at 0.5; mute then overrides it to 0.
        Singleton<GameParameter>.Instance.BGMVolume = BGMVolume;
        BGMAudio.volume = Singleton<GameParameter>.Instance.BGMVolume / 10f;
        if (Singleton<GameParameter>.Instance.BGMMute) BGMAudio.volume = 0f;
        BGMAudio.Play();
    }

    public void PauseBGM()
    {
        if (BGMAudio.isPlaying)
            BGMAudio.Pause();
    }

    public void UnPauseBGM()
    {
        BGMAudio.UnPause();
    }

    public void PlaySFX(SFXType type, float volume = 1f)
    {
        if (type == SFXType.NONE) return;

        if (!Singleton<GameParameter>.Instance.SFXMute)
        {
            // Enum effects are scaled by 0.8, so volume 1 plays at 0.8, while the int overload
            // below plays at the given volume unscaled.
            SFXAudio.PlayOneShot(sfx[(int)type], volume * .8f);
        }
    }

    public void PlaySFXWithPitch(SFXType type, float volume = 1f, float pitch = 1f)
    {
        if (!Singleton<GameParameter>.Instance.SFXMute)
        {
            if (sfxPitchAudioSource.isPlaying)
            {
                sfxPitchAudioSource.Stop();
            }

            sfxPitchAudioSource.clip = sfx[(int)type];
            sfxPitchAudioSource.loop = false;
            sfxPitchAudioSource.volume = volume;
            sfxPitchAudioSource.pitch = pitch;

            sfxPitchAudioSource.Play();
        }
    }

    public void PlaySFXWithPitch(AudioSource audio, float volume = 1f, float pitch = 1f)
    {
        if (!Singleton<GameParameter>.Instance.SFXMute)
        {
            if (audio.isPlaying)
            {
                audio.Stop();
            }

            audio.volume = volume;
            audio.pitch = pitch;

            audio.Play();
        }
    }


    public void PlaySFX(int type, float volume = 1f)
    {
        if (!Singleton<GameParameter>.Instance.SFXMute)
        {
            SFXAudio.PlayOneShot(sfx[type], volume);
        }
    }

    public void VolumeControllerRefreshAll()
    {
        var vcs = GameObject.FindObjectsOfType<VolumeController>();
        for(int i = 0; i < vcs.Length; i ++)
        {
            vcs[i].Refresh();
        }
    }
}
