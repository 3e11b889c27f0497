using UnityEngine;

/// <summary>
/// One piece of the next block. A pair is linked through connectedNextCell, and direction is where
/// the partner lies.
/// </summary>
public class NextCellBehaviour : CellData
{
    public NextCellBehaviour connectedNextCell;
    public CellDirection direction;

    public CellCharacter character;

    public override void SetCellData(int data, bool OnlyForDataChanging = false)
    {
        base.SetCellData(data);

        if (character != null)
        {
            character.SetCharacterByCellData(data);
        }
    }
}
