// Stand-in for UnityEngine.SceneManagement: scenes are the host's registered builders (see PlayerLoop).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = PlayerLoop.activeSceneName };
        public static void LoadScene(string sceneName) => PlayerLoop.LoadAsync(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => PlayerLoop.LoadAsync(sceneName);
    }
}
