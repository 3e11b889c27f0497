/// <summary>
/// Cell data values of the pieces, compared with ObscuredInt cell data.
/// </summary>
public static class CellType
{
    public const int Level1 = 1;
    public const int Level2 = 2;
    public const int Level3 = 3;
    public const int Level4 = 4;
    public const int Level5 = 5;
    public const int Level6 = 6;
}
