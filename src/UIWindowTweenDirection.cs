/// <summary>
/// Four sides a UI window tween can use: Top, Bottom, Left, Right.
/// </summary>
public enum UIWindowTweenDirection
{
    Top,
    Bottom,
    Left,
    Right
}
