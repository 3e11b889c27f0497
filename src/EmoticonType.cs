/// <summary>
/// The value is the child index under GameUI.EmoticonList and BossSkillManager.BossEmoticonList.
/// </summary>
public enum EmoticonType
{
    Attack,
    Diamond,
    Embarrassed,
    ExclamationMark,
    Gold,
    IceCell,
    Joy,
    Laugh,
    Love,
    Mana,
    QuestionMark,
    Ridiculous,
    Sad,
    Saying,
    StoneCell,
    Upset
}
