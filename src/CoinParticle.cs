/*
 * Plays a collision sound for each particle hit up to maxSFXCount. Once the cap is reached, the
 * count resets three seconds later, and hits in between stay silent.
 */
using UnityEngine;

public class CoinParticle : MonoBehaviour
{
    public AudioSource OnCollisionSFX;

    private int curSFXCount = 0;
    public int maxSFXCount = 30;

    private void OnParticleCollision(GameObject other)
    {
        if (curSFXCount < maxSFXCount)
        {
            curSFXCount++;
            OnCollisionSFX.PlayOneShot(OnCollisionSFX.clip, 0.6f);

            // The reset is scheduled only on the hit that reaches the cap, so it is queued once
            // per burst.
            if (maxSFXCount <= curSFXCount)
            {
                Invoke("InitSFXCount", 3f);
            }
        }
    }

    void InitSFXCount()
    {
        curSFXCount = 0;
    }
}
