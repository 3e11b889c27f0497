/// <summary>
/// A single social service kind, GooglePlay, with value 0.
/// </summary>
public enum SocialServiceType
{
    GooglePlay
}
