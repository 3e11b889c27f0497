/// <summary>
/// Abstract base that gives every subclass one public string field, DataID.
/// </summary>
public abstract class DatabaseObject
{
    public string DataID;
}
