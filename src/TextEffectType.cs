/// <summary>
/// Holds only None (0), so no actual text effect is named.
/// </summary>
public enum TextEffectType
{
    None
}
