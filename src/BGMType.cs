/// <summary>
/// Each value indexes AudioManager.music. PlayRandomBGM draws from IN_GAME_1 up to, but not
/// including, BOSS_1.
/// </summary>
public enum BGMType
{
    Title,
    Event,
    IN_GAME_1,
    BOSS_1,
    BossBattle
}
