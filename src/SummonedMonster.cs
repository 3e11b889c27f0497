/*
 * Holds a summoned monster's sprite, stats and attack effects; PlayAttackEffect starts its
 * particles and sound together.
 */
using UnityEngine;
public class SummonedMonster : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public ParticleSystem attackEffect;
    public AudioSource attackSFX;

    public int CurrentAttackPower;

    public int level;

    public void PlayAttackEffect()
    {
        attackEffect.Play();
        attackSFX.Play();
    }
}
