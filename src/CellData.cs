/*
 * Base for board cells: stores the piece value in an ObscuredInt and shows the matching sprite
 * from SpriteData's table. Clearing sets the value to 0 and applies an active RandomItemCell child
 * unless the clear is only for destroying. Static helpers step through the six directions and find
 * the opposite one.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class CellData : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;

    public ObscuredInt cellData = 0;

    public bool IsShowNumberText = false;

    private void Awake()
    {
        // Replaces any renderer set in the inspector with the one on this object.
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    protected virtual void Start()
    {
        // Reapplies the starting value through the virtual setter, so subclasses draw it too.
        SetCellData(cellData);
    }

    public virtual void SetCellData(int data, bool OnlyForDataChanging = false)
    {
        cellData = data;

        // A value at or past the table's length is stored but keeps the old sprite.
        if (data < SpriteData.Instance.CellSpritedata.Length)
        {
            spriteRenderer.sprite = SpriteData.Instance.CellSpritedata[data];
        }
    }

    public virtual void CellClear(bool OnlyForDestroying = false)
    {
        cellData = 0;
        spriteRenderer.sprite = SpriteData.Instance.CellSpritedata[cellData];

        // OnlyForDestroying set to true skips the item effect.
        if (OnlyForDestroying == false && GetComponentInChildren<RandomItemCell>() != null)
        {
            var randomItemCell = GetComponentInChildren<RandomItemCell>();

            if (randomItemCell.IsActive)
            {
                randomItemCell.ApplyItem();
            }
        }
    }

    /// <summary>
    /// Steps around the six directions: past the last value it wraps to RightTop, and
    /// GetPreviousDirection wraps below zero to LeftTop.
    /// </summary>
    public static CellDirection GetNextDirection(CellDirection current)
    {
        if ((int)current + 1 == 6)
            return CellDirection.RightTop;

        return (CellDirection)((int)current + 1);
    }

    public static CellDirection GetPreviousDirection(CellDirection current)
    {
        if ((int)current - 1 < 0)
            return CellDirection.LeftTop;

        return (CellDirection)((int)current - 1);
    }

    public static CellDirection GetOppsite(CellDirection current)
    {
        if (current == CellDirection.None)
            return CellDirection.None;

        // Adds or subtracts 3, so 3 maps to 0 and 1 maps to 4.
        if ((int)current > 2)
            return (CellDirection)((int)current - 3);

        return (CellDirection)((int)current + 3);
    }
}
