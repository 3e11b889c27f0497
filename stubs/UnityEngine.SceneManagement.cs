// Stand-in for UnityEngine.SceneManagement: LoadScene ends the current frame, then the engine destroys the
// scene's objects and builds the named scene through the host's builder for it.
namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name { get; internal set; }
    }

    public static class SceneManager {
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
