/// <summary>
/// The value indexes DialogueMarker.markerSprites.
/// </summary>
public enum DialogueMarkerType
{
    NONE,
    END,
    CONTINOUS
}
