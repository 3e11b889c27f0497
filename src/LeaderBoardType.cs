/// <summary>
/// Two boards, NORMAL and HARD; MAX, valued 2, equals their count.
/// </summary>
public enum LeaderBoardType
{
    NORMAL,
    HARD,
    MAX
}
