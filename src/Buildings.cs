/// <summary>
/// The value is the building's bit in PlayerData.BuildData. None is outside 0 to 31.
/// </summary>
public enum Buildings
{
    None = -1,
    Entrance = 0,
    BossRoom = 9
}
