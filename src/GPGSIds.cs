/// <summary>
/// Leaderboard and achievement ids read by SocialServiceManager.
/// </summary>
public static class GPGSIds
{
    /// <summary>
    /// Each id's value is spelled exactly like its constant name, so any service these ids are sent
    /// to must know ids with these same strings.
    /// </summary>
    public const string leaderboard_normal = "leaderboard_normal";
    public const string leaderboard_hard = "leaderboard_hard";
    /// <summary>
    /// The achievement ids follow, one constant per id. Because they are const, their values are
    /// copied into calling code at compile time, so changing one means rebuilding every user.
    /// </summary>
    public const string achievement_welcome_to_the_dungeon = "achievement_welcome_to_the_dungeon";
    public const string achievement_dragons_breath = "achievement_dragons_breath";
    public const string achievement_beginner = "achievement_beginner";
    public const string achievement_rookie = "achievement_rookie";
    public const string achievement_veteran = "achievement_veteran";
    public const string achievement_expert = "achievement_expert";
    public const string achievement_elite = "achievement_elite";
    public const string achievement_dungeon_master = "achievement_dungeon_master";
    public const string achievement_gotcha = "achievement_gotcha";
    public const string achievement_pet_collector = "achievement_pet_collector";
    public const string achievement_pet_mania = "achievement_pet_mania";
}
