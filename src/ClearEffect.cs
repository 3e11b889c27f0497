/*
 * Pooled clear effect: plays its sound and particles, then after three seconds returns itself to
 * the ClearEffectPool on its parent, which must exist.
 */
using UnityEngine;

public class ClearEffect : MonoBehaviour
{
    public SFXType ClearSFX;
    public ParticleSystem Effect;

    public void StartEffect()
    {
        AudioManager.Instance.PlaySFX(ClearSFX);
        Effect.Play();

        Invoke("ReleaseObject", 3f);
    }

    void ReleaseObject()
    {
        transform.parent.GetComponent<ClearEffectPool>().Release(this);
    }
}
