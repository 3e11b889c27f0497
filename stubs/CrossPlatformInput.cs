// Stands in for Unity's Standard Assets cross-platform input (namespace UnityStandardAssets.CrossPlatformInput).
// The game's scripts name the namespace but call nothing in it (their input reads go through
// UnityEngine.Input); the class below is here only so that the namespace exists in the stand-ins' assembly.
namespace UnityStandardAssets.CrossPlatformInput {
    /// <summary>The package's input manager; the scripts call none of its members.</summary>
    public static class CrossPlatformInputManager { }
}
