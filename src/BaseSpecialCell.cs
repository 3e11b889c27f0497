/*
 * A special cell placed over a board cell. Once activated it hooks the end of each turn, can take
 * DamageByTurn and counts down TurnDuration when limited. It breaks when HP drops to 0 or the
 * countdown hits 0: its sprite hides, particles play and the object is destroyed a second later.
 */
using UnityEngine;
using TMPro;

public class BaseSpecialCell : MonoBehaviour
{
    public BossSkillType Type;
    public bool IsActivated = false;

    public bool IsBreakable = true;     // 파괴 가능한지
    
    public bool IsDamageByTurn = false; // 매턴 데미지
    public int DamageByTurn = 1;

    public bool hasTurnLimit = false; // 턴 제한

    public int TurnDuration;
    
    public int HP;
    public TMP_Text HPText;

    public TMP_Text TurnLeftText;

    public SpriteRenderer spriteRenderer;
    public CellBehaviour TargetCell;
    public ParticleSystem BreakParticle;

    protected virtual void OnTurnEnd()
    {
        if(IsDamageByTurn)
        {
            AddDamage(DamageByTurn);
        }

        if(!hasTurnLimit)
        {
            return;
        }

        TurnDuration--;
        if (TurnLeftText != null)
        {
            TurnLeftText.text = TurnDuration.ToString();
        }

        // Tested by equality, so with TurnDuration 3 the cell breaks at the third turn end after
        // activation.
        if (TurnDuration == 0)
        {
            OnBreak();
        }
    }

    public virtual void Initialize(CellBehaviour _targetCell)
    {
        TargetCell = _targetCell;

        if(HPText != null)
            HPText.text = HP.ToString();
    }

    public virtual void ActivateCell()
    {
        Singleton<PlayManager>.Instance.OnTurnEnd += OnTurnEnd;
        IsActivated = true;
    }

    protected virtual void OnBreak()
    {
        IsActivated = false;
        Singleton<PlayManager>.Instance.OnTurnEnd -= OnTurnEnd;
        spriteRenderer.enabled = false;
        if (HPText != null)
            HPText.enabled = false;
        BreakParticle.Play();
        Invoke("DestroyObject", 1f);
    }

    void DestroyObject()
    {
        Destroy(this.gameObject);
    }

    protected virtual void OnDamage()
    {
    }

    public virtual void AddDamage(int damage)
    {
        // Damage is ignored before ActivateCell and after a break, since OnBreak clears
        // IsActivated; this also stops a second break from running.
        if (!IsBreakable || !IsActivated) return;

        HP -= damage;
        if (HPText != null)
            HPText.text = HP.ToString();

        if (HP <= 0)
        {
            OnBreak();
        }
        else
        {
            OnDamage();
        }
    }
}
