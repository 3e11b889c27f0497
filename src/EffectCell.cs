/*
 * Positions and colors one pooled merge particle effect, plays it, and three seconds later returns
 * itself to the EffectCellPool on its parent, which must exist.
 */
using DG.Tweening;
using UnityEngine;

public class EffectCell : MonoBehaviour
{
    public ParticleSystem MergeEffect;
    /// <summary>
    /// Cell의 이펙트 컨트롤러
    /// </summary>
    public void Setting(Vector3 worldPosition, Color color)
    {
        MergeEffect.startColor = color;
        for(int i = 0;i< MergeEffect.transform.childCount;i++)
        {
            // Child systems get the color scaled by 0.6, alpha included.
            MergeEffect.transform.GetChild(i).GetComponent<ParticleSystem>().startColor = color * 0.6f;
        }
        transform.position = worldPosition;
    }

    public void StartEffect()
    {
        Invoke("EffectEnd", 3f);
        MergeEffect.Play();
    }

    private void EffectEnd()
    {
        transform.parent.GetComponent<EffectCellPool>().Release(this);
    }
}
