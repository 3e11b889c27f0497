/// <summary>
/// The six hex directions, clockwise from RightTop. None is outside 0 to 5.
/// </summary>
public enum CellDirection
{
    None = -1,
    RightTop = 0,
    Right = 1,
    RightBottom = 2,
    LeftBottom = 3,
    Left = 4,
    LeftTop = 5
}
