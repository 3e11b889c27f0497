/*
 * Keeps up to three guard slots, each holding a number shown by a marker sprite. New numbers come
 * from NextCellManager, and each active number gets its NextCellManager weight raised. BreakGuard
 * clears every slot whose number matches an input, lowering that weight again. Once all slots are
 * zero, a shield is created and further breaks are ignored until DestroyGuard removes it and rolls
 * fresh guards. The slots can be saved as one three-digit integer and restored from it.
 */
using UnityEngine;

public class WeaponGuardManager : Singleton<WeaponGuardManager>
{
    /// <summary>
    /// 가로 길이 : 1, 2, 3 순
    /// </summary>
    public GameObject[] GuardMarkers;
    public GameObject MarkerChain;

    /// <summary>
    /// 1, 2, 3 순으로 가드 파괴 이펙트
    /// </summary>
    public ParticleSystem[] GuardBreakFX;

    /// <summary>
    /// 실드 스프라이트
    /// </summary>
    public SpriteRenderer ShieldSprite;

    public ParticleSystem ShieldParticle;
    public ParticleSystem ShieldBreakParticle;
    public Sprite[] GuardSprites;

    public AudioSource GuardDamage;
    public AudioSource GuardBreak;

    public bool ShieldCreated;

    /// <summary>
    /// This amount is added to a number's weight while it is a guard and subtracted when that guard
    /// breaks.
    /// </summary>
    public float AddShieldTargetChanceValue = 1f;

    /// <summary>
    /// Slot order matches GuardMarkers and GuardBreakFX; 0 means the slot is empty or broken.
    /// </summary>
    int[] GuardNumbers = new int[3];

    /// <summary>
    /// ex) 303 이런 식으로 리턴하는 함수. 저장을 위해서 사용됣.
    /// </summary>
    /// <returns></returns>
    public int GetSavingData() 
    {
        // Each slot is one decimal digit, so slots {2,0,5} save as 205.
        return GuardNumbers[0] * 100 + GuardNumbers[1] * 10 + GuardNumbers[2];
    }

    public void SetGuardData( int number )
    {
        // XYZ 식으로 각 값들로 바꿔줌.
        string data = string.Format("{0:D3}", number);
        // D3 zero-pads, so 45 becomes "045" and restores as {0,4,5}; input is expected in 0–999.
        GuardNumbers[2] = int.Parse(data[2].ToString());
        GuardNumbers[1] = int.Parse(data[1].ToString());
        GuardNumbers[0] = int.Parse(data[0].ToString());

        MarkerChain.SetActive(false);

        // An all-zero save with no shield means no guards were stored, so fresh ones are rolled
        // for the current level.
        if (GuardNumbers[0] == 0 && GuardNumbers[1] == 0 && GuardNumbers[2] == 0 && ShieldCreated == false)
        {
            MakeGuard((int)IntruderManager.Instance.CurrentLevel);
        }
        else
        {
            float space = 0.5f;
            int GuardCount = 0;
            for (int i = 0; i < GuardNumbers.Length; i++)
            {
                if (GuardNumbers[i] > 0)
                {
                    GuardMarkers[i].SetActive(true);
                    // Visible markers are packed from the left at 0.5 steps, so {0,4,5} puts 4 at
                    // x 0 and 5 at x 0.5.
                    GuardMarkers[i].transform.localPosition = new Vector3(space * GuardCount, 0.2f, 0);
                    GuardMarkers[i].GetComponent<SpriteRenderer>().sprite = GuardSprites[GuardNumbers[i]];

                    // No reset runs before this, so the bonus is added on top of the current
                    // weights.
                    NextCellManager.Instance.UpdateWeightArray(GuardNumbers[i], NextCellManager.Instance.NumberChance[GuardNumbers[i]] + AddShieldTargetChanceValue);

                    GuardCount++;
                }
                else
                {
                    GuardMarkers[i].SetActive(false);
                }
            }
        }
    }

    public void MakeGuard( int IntruderLevel )
    {
        // Random.Range excludes its integer upper bound, so (1,3) gives 1–2 guards and (1,4) gives
        // 1–3; levels 6–10 pick the smaller range 60% of the time.
        if (IntruderLevel <= 5)
        {
            MakingGuardCondition(Random.Range(1, 3));
        }
        else if (IntruderLevel <= 10)
        {
            if (Random.value <= 0.6)
            {
                MakingGuardCondition(Random.Range(1, 3));
            }
            else
            {
                MakingGuardCondition(Random.Range(1, 4));
            }
        }
        else
        {
            MakingGuardCondition(Random.Range(1, 4));
        }
    }

    void MakingGuardCondition( int guardCount )
    {
        // All three slots are filled first and then trimmed to guardCount.
        NextCellManager.Instance.GetRandomizedNumber( ref GuardNumbers );

        float space = 0.5f;
        int GuardCount = 0;

        // Trimming comes before the popup so that it shows only the guards that are kept, for
        // example slot 2 zeroed when guardCount is 2.
        for (int i = 0; i < GuardMarkers.Length; i++)
        {
            if( i >= guardCount )
            {
                GuardNumbers[i] = 0;
            }
        }

        GameUI.Instance.ShowNextShieldPopup(GuardNumbers);

        // The weights are reset before the bonuses are added so they don't build up across rounds.
        NextCellManager.Instance.ResetWeightArray();
        for (int i = 0; i < GuardMarkers.Length; i++)
        {
            if( i >= guardCount )
            {
                GuardNumbers[i] = 0;
                GuardMarkers[i].SetActive(false);
            }
            else if ( GuardNumbers[i] > 0 )
            {
                GuardMarkers[i].SetActive(true);
                GuardMarkers[i].transform.localPosition = new Vector3( space * GuardCount , 0.2f, 0);
                GuardMarkers[i].GetComponent<SpriteRenderer>().sprite = GuardSprites[ GuardNumbers[i] ];

                NextCellManager.Instance.UpdateWeightArray(GuardNumbers[i], NextCellManager.Instance.NumberChance[GuardNumbers[i]] + AddShieldTargetChanceValue);

                GuardCount++;
            }
            else
            {
                GuardMarkers[i].SetActive(false);
            }
        }
    }

    public bool BreakGuard( int[] number )
    {
        // While a shield is up, every input is ignored and false is returned.
        if (ShieldCreated == true) return false;

        bool isAllCleared = false;

        // One input number breaks every slot holding it, so duplicate guards fall together.
        for (int i = 0; i < number.Length; i++)
        {
            for (int j = 0; j < GuardNumbers.Length; j++)
            {
                if ( number[i] == GuardNumbers[j] )
                {
                    NextCellManager.Instance.UpdateWeightArray(GuardNumbers[j], NextCellManager.Instance.NumberChance[GuardNumbers[j]] - AddShieldTargetChanceValue);

                    iTween.PunchPosition(GuardMarkers[j].gameObject, Vector3.one * 0.3f, 0.2f);
                    // Zeroing the slot stops later matches, and the sprite switches to the
                    // broken-guard image at index 0.
                    GuardMarkers[j].GetComponent<SpriteRenderer>().sprite = GuardSprites[0];
                    GuardNumbers[j] = 0;
                    GuardDamage.Play();

                    GuardBreakFX[j].Play();
                }
            }
        }

        int count = 0;
        for (int i = 0; i < GuardNumbers.Length; i++)
        {
            if (GuardNumbers[i] != 0)
            {
                count++;
            }
        }

        // A full clear means all three slots are 0, whether they were broken now or earlier.
        if (count == 0)
        {
            isAllCleared = true;
        }
        
        if( isAllCleared )
        {
            GuardBreak.Play();
            CreateShield();
        }

        return isAllCleared;
    }

    public void CreateShield()
    {
        // No guards remain, so all targeting bonuses are dropped.
        NextCellManager.Instance.ResetWeightArray();

        GuardBreak.Play();
        ShieldParticle.Play();
        ShieldSprite.enabled = true;
        AudioManager.Instance.PlaySFX(SFXType.SHIELD_CREATE, 1f);
        GameUI.Instance.ShowDamageText("SHIELD READY!", NextCellManager.Instance.transform.position, 0.0f, 0.2f);
        HideGuardMarker();

        // This flag blocks BreakGuard until DestroyGuard clears it.
        ShieldCreated = true;
    }

    public void DestroyGuard()
    {
        ShieldCreated = false;
        ShieldSprite.enabled = false;
        ShieldParticle.Stop();
        ShieldBreakParticle.Play();
        AudioManager.Instance.PlaySFX(SFXType.SHIELD_BREAK, 1f);
        GameUI.Instance.ShowColorText("SHIELD BROKEN!", NextCellManager.Instance.transform.position, new Color(1.0f, 0.6f, 0.2f), 0.0f, 0.0f);
        // New guards are rolled at once; MakingGuardCondition resets the weights and applies their
        // bonuses.
        MakeGuard((int)IntruderManager.Instance.CurrentLevel);
    }

    void HideGuardMarker()
    {
        // This loops over the three slots, so GuardMarkers needs at least three entries.
        for (int i = 0; i < GuardNumbers.Length; i++)
        {
            GuardMarkers[i].SetActive(false);
        }
    }
}
