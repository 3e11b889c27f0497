/// <summary>
/// The value indexes DialogueManager.DialogueBox.
/// </summary>
public enum DialogPosition
{
}
