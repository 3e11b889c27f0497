/*
 * A board cell that keeps its piece value in CellData and links to neighboring cells found by
 * physics probes. In Start, each detector point is probed, and the first Cell-layer hit becomes a
 * link whose direction is the detector's index. Recursive searches walk these links and mark each
 * visited cell through Checked; nothing here clears it, so callers must reset it between searches.
 * An active overlay child (BaseSpecialCell) takes one damage in place of a data change or clear.
 * Setting the data also picks the character child and the edge color, and cells of value 7 cycle
 * their edge through a gradient.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A neighbor and the direction it lies in; Depth is not set by the constructor.
/// </summary>
[System.Serializable]
public class ConnectionInfo
{
    public CellDirection direction = CellDirection.Right;
    public CellBehaviour Cell;

    public int Depth;

    public ConnectionInfo(CellDirection direction, CellBehaviour cell)
    {
        this.direction = direction;
        this.Cell = cell;
    }
}

public class CellBehaviour : CellData
{
    /// <summary>
    /// Order matters: the detector at index i gives links of CellDirection i.
    /// </summary>
    public Transform[] CellDetectors;
    public LayerMask layerMask;

    public List<ConnectionInfo> ConnectedCells = new List<ConnectionInfo>();

    public CellCharacter character;

    [HideInInspector]
    public bool Checked = false;

    /// <summary>
    /// When false, Start skips probing and ConnectedCells stays as assigned.
    /// </summary>
    [HideInInspector]
    public bool InitConnection = true;

    public SpriteRenderer edgeSprite;

    protected override void Start()
    {
        base.Start();

        if (InitConnection)
            SearchConnectedCells();
    }

    protected virtual int SearchConnectedCells()
    {
        int conncetedCellCount = 0;

        for (int i = 0; i < CellDetectors.Length; i++)
        {
            // The layer mask filters the hits, and the name check below keeps only Cell-layer
            // objects; break takes the first such hit per detector, and a detector with no hit
            // adds no link.
            Collider2D[] objectsHit = Physics2D.OverlapPointAll(CellDetectors[i].position, layerMask);

            for (int j = 0; j < objectsHit.Length; j++)
            {
                if (objectsHit[j].gameObject.layer == LayerMask.NameToLayer("Cell"))
                {
                    ConnectionInfo info = new ConnectionInfo((CellDirection)i, objectsHit[j].gameObject.GetComponent<CellBehaviour>());
                    ConnectedCells.Add(info);

                    break;
                }
            }
        }

        return conncetedCellCount;
    }

    /// <summary>
    /// Adds this cell, then walks neighbors until depth runs out. With depth 1, it adds itself,
    /// marks itself checked, and adds each direct neighbor, which returns at depth 0 without being
    /// marked.
    /// </summary>
    public void FindCellsByDepth(int depth, Color color, List<CellBehaviour> matchList)
    {
        if (Checked)
            return;

        matchList.Add(this);

        if (depth == 0)
            return;

        depth--;

        Checked = true;

        if (depth >= 0)
        {
            for (int i = 0; i < ConnectedCells.Count; i++)
            {
                ConnectedCells[i].Cell.FindCellsByDepth(depth, color, matchList);
            }
        }
    }

    /// <summary>
    /// Flood fill over linked cells whose value equals targetData. Every visited cell is marked,
    /// matched or not, so a non-matching border cell is not tested twice in one search. Only
    /// matched cells spread further. Returns false only when the cell was already checked.
    /// </summary>
    public bool FindMatchedConnections(int targetData, List<CellBehaviour> matchList, CellBehaviour previousCell)
    {
        if (Checked)
            return false;

        bool dataMatched = false;

        if (cellData == targetData)
        {
            matchList.Add(this);
            dataMatched = true;
        }

        Checked = true;

        if (dataMatched)
        {
            for (int i = 0; i < ConnectedCells.Count; i++)
            {
                if (ConnectedCells[i].Cell != previousCell)
                {
                    ConnectedCells[i].Cell.FindMatchedConnections(targetData, matchList, this);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Empty means value 0 and no active overlay of any type.
    /// </summary>
    public bool CheckPositionIsEmpty()
    {
        if (cellData == 0 && HasSpecialCell() == false)
            return true;

        return false;
    }

    /// <summary>
    /// Also false when no link lies in that direction.
    /// </summary>
    public bool CheckConnectedCellIsEmpty(CellDirection direction)
    {
        bool isEmpty = false;

        for (int i = 0; i < ConnectedCells.Count; i++)
        {
            if (ConnectedCells[i].direction == direction)
            {
                if (ConnectedCells[i].Cell.CheckPositionIsEmpty())
                    isEmpty = true;
                else
                    isEmpty = false;

                break;
            }
        }

        return isEmpty;
    }

    public CellBehaviour GetConnectedCell(CellDirection direction)
    {
        for (int i = 0; i < ConnectedCells.Count; i++)
        {
            if (ConnectedCells[i].direction == direction)
            {
                return ConnectedCells[i].Cell;
            }
        }

        return null;
    }

    /// <summary>
    /// Counts neighbors of value 0 that have no active stone overlay; unlike CheckPositionIsEmpty,
    /// a zero cell under ice counts.
    /// </summary>
    public int CheckConnectedEmptyCellCount()
    {
        int count = 0;

        for (int i = 0; i < ConnectedCells.Count; i++)
        {
            if (ConnectedCells[i].Cell.cellData == 0 && ConnectedCells[i].Cell.HasSpecialCell(BossSkillType.StoneCell) == false)
                count++;
        }

        return count;
    }

    private CharacterProperty charProperty;

    private void Update()
    {
        // Only a value-7 cell with a cached property animates; the position moves gradientSpeed
        // per second and wraps to 0 once it reaches 1, so a speed of 0.5 loops every two seconds.
        if (cellData == 7 && charProperty != null)
        {
            if (charProperty.gradientPosition >= 1.0f)
            {
                charProperty.gradientPosition = 0.0f;
            }

            charProperty.gradientPosition += Time.deltaTime * charProperty.gradientSpeed;
            edgeSprite.color = charProperty.gradientColor.Evaluate(charProperty.gradientPosition);
        }
    }

    public override void SetCellData(int data, bool OnlyForDataChanging = false)
    {
        var specialCell = transform.GetComponentInChildren<BaseSpecialCell>();

        // An active overlay cell takes one damage instead of the piece changing, unless
        // OnlyForDataChanging is set; then the data is written under it.
        if (specialCell != null && specialCell.IsActivated && OnlyForDataChanging == false)
        {
            specialCell.AddDamage(1);
        }
        else
        {
            base.SetCellData(data);

            if (character != null)
            {
                character.SetCharacterByCellData(data);

                if (data > 0)
                {
                    // Cached for the gradient in Update; value 0 leaves the old cache but turns
                    // the edge gray.
                    charProperty = character.CurrentCharacter.GetComponent<CharacterProperty>();
                    edgeSprite.color = charProperty.characterColor;
                }
                else
                {
                    edgeSprite.color = Color.gray;
                }
            }
        }
    }

    /// <summary>
    /// Same absorption as SetCellData but with no bypass; OnlyForDestroying only reaches the base
    /// clear.
    /// </summary>
    public override void CellClear(bool OnlyForDestroying = false)
    {
        var specialCell = transform.GetComponentInChildren<BaseSpecialCell>();

        if (specialCell != null && specialCell.IsActivated)
        {
            specialCell.AddDamage(1);
            return;
        }
        else
        {
            base.CellClear(OnlyForDestroying);

            if (character != null)
            {
                character.SetCharacterByCellData(0);
            }

            edgeSprite.color = Color.gray;
        }
    }

    public bool HasSpecialCell()
    {
        var specialCell = transform.GetComponentInChildren<BaseSpecialCell>();

        if (specialCell != null && specialCell.IsActivated)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Like HasSpecialCell, but the active overlay must also be of the given type.
    /// </summary>
    public bool HasSpecialCell(BossSkillType type)
    {
        var specialCell = transform.GetComponentInChildren<BaseSpecialCell>();

        if (specialCell != null && specialCell.IsActivated && type == specialCell.Type)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the overlay even when it is not activated, unlike both HasSpecialCell overloads.
    /// </summary>
    public BaseSpecialCell GetSpecialCell()
    {
        return transform.GetComponentInChildren<BaseSpecialCell>();
    }
}
