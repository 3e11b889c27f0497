/*
 * A special cell that, on activation, clears its target cell, shows TurnDuration as the turns
 * left, plays ice-cell sounds and scales in from zero.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class StoneCell : BaseSpecialCell
{
    public override void ActivateCell()
    {
        TargetCell.CellClear(true);
        base.ActivateCell();
        TurnLeftText.text = TurnDuration.ToString();
        Singleton<AudioManager>.Instance.PlaySFX(SFXType.ICE_CELL_ACTIVATE, 1);
        iTween.ScaleFrom(gameObject,Vector3.zero,1.0f);
    }

    protected override void OnBreak()
    {
        base.OnBreak();
        Singleton<AudioManager>.Instance.PlaySFX(SFXType.ICE_CELL_BREAK, 1);
    }
}
