/// <summary>
/// Three shop item kinds: ADReward (0), DiamondToGold (1), IAP (2).
/// </summary>
public enum ShopItemType
{
    ADReward,
    DiamondToGold,
    IAP
}
