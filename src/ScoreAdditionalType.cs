/// <summary>
/// STATIC_ADD adds addAmount to the score; MULTIPLY adds the last merge score times addAmount.
/// </summary>
public enum ScoreAdditionalType
{
    STATIC_ADD,
    MULTIPLY
}
