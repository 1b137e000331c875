// Stand-in for Unity's SceneManager: loads the scenes the player registered, at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public partial struct Scene
    {
        public string name { get; internal set; }
    }

    public static partial class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = PlayerLoop.sceneName };

        public static void LoadScene(string sceneName) => Request(sceneName, null);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            return Request(sceneName, op) ? op : null;
        }

        static bool Request(string sceneName, AsyncOperation op)
        {
            if (sceneName == null || !PlayerLoop.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            PlayerLoop.RequestLoad(sceneName, op);
            return true;
        }
    }
}
