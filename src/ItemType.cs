/// <summary>
/// Item kinds, with None (0) meaning no item, ahead of three items.
/// </summary>
public enum ItemType
{
    None,
    ItemDestroyer,
    ItemUpgrader,
    ItemManaPotion
}
