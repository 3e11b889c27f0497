/*
 * Once started, the buff adds 20 mana and shows a text and particle effect on every intruder
 * death. A boss death ends the buff and unsubscribes its handler.
 */
using UnityEngine;

public class AbsorbManaBuff : MonoBehaviour
{
    public Sprite BuffSprite;
    public ParticleSystem buffEffect;
    public TMPro.TMP_Text Text;
    
    public void StartBuff()
    {
        Singleton<GameUI>.Instance.RegistBuffImage(BuffSprite);
        Singleton<PlayManager>.Instance.OnIntruderDead += CalculateAbsorb;
    }

    void CalculateAbsorb(bool isBoss)
    {
        Singleton<ManaSystem>.Instance.FillMana(20);

        Text.gameObject.SetActive(true);
        Invoke("DeactiveText", 2);

        buffEffect.Play();

        if(isBoss)
        {
            EndBuff();
        }
    }

    void DeactiveText()
    {
        Text.gameObject.SetActive(false);
    }

    void EndBuff()
    {
        
        Singleton<GameUI>.Instance.EndBuffImage();
        // Drops any pending DeactiveText call so the text is hidden now rather than up to 2
        // seconds later.
        CancelInvoke();
        Text.gameObject.SetActive(false);

        Singleton<PlayManager>.Instance.OnIntruderDead -= CalculateAbsorb;
    }
}
