// Stand-in for the Unity engine: scene loading through Host's registered scene builders.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public static class SceneManager
    {
        // Loaded at the end of the frame.
        public static void LoadScene(string sceneName) => Host.pendingScene = Host.sceneIndex(sceneName);

        public static void LoadScene(int sceneBuildIndex) => Host.pendingScene = sceneBuildIndex;

        public static Scene GetActiveScene() => new Scene { buildIndex = Host.activeScene, name = Host.sceneName(Host.activeScene) };
    }
}
