/*
 * Floating text shown from EffectTextPool. Show activates it and runs a rise, a late fade and a
 * shrink-in, and disabling it resets scale and color and completes its tweens.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EffectText : PoolObjectBehaviour
{
   public TextMeshProUGUI textCompo;
   public string text;

   public void Show()
   {
      gameObject.SetActive(true);
      textCompo.text = text;
      transform.DOMoveY(1f, 1.5f).SetRelative();
      textCompo.DOFade(0.5f, 0.5f).SetDelay(1f);
      transform.DOScale(2f, 0.4f).From();
   }

   private void OnDisable()
   {
      transform.localScale = Vector3.one;
      textCompo.color = Color.white;
      textCompo.DOComplete();
      transform.DOComplete();
   }
}
