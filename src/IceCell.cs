/*
 * Ice overlay for a cell. Activating it hides the HP text, plays a sound, freezes the target
 * cell's character animation when the cell holds data above zero, and scales the ice in from
 * nothing over one second. Breaking it restores the animation before the base break runs.
 */
using UnityEngine;
/// <summary>
/// Special cell: IceCell.
/// </summary>
public class IceCell : BaseSpecialCell
{
    public override void ActivateCell()
    {
        base.ActivateCell();
        HPText.enabled = false;
        Singleton<AudioManager>.Instance.PlaySFX(SFXType.ICE_CELL_ACTIVATE);
       
        if (TargetCell != null && TargetCell.cellData > 0)
        {
            TargetCell.character.CurrentCharacter.GetComponent<Animator>().speed = 0;
        }
            
        iTween.ScaleFrom(gameObject, Vector3.zero, 1.0f);
    }

    protected override void OnBreak()
    {
        if (TargetCell != null && TargetCell.cellData > 0)
        {
            TargetCell.character.CurrentCharacter.GetComponent<Animator>().speed = 1.0f;
            // Rebind resets the animator's state before Idle is played.
            TargetCell.character.CurrentCharacter.GetComponent<Animator>().Rebind();
            TargetCell.character.CurrentCharacter.GetComponent<Animator>().Play("Idle");
        }
            
        base.OnBreak();
        Singleton<AudioManager>.Instance.PlaySFX(SFXType.ICE_CELL_BREAK);
    }
}
