// Stand-in for the Unity engine: SceneManager; the host builds the scenes (Host.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // Takes effect at the end of the frame.
        public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Host.activeScene };
    }
}
