/// <summary>
/// Holds a single kind of cell item, Diamond, with value 0.
/// </summary>
public enum CellItemType
{
    Diamond
}
