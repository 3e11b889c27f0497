/// <summary>
/// The value is a pet's Skill_ID.
/// </summary>
public enum BossSkillType
{
    IceCell = 0,
    StoneCell = 1,
    ClearPlayerCells,
    NoMoreSpace,
    ConvertToTrash
}
