/// <summary>
/// Two asset kinds, Coin (0) and Diamond (1), in declaration order.
/// </summary>
public enum AssetType
{
    Coin,
    Diamond
}
