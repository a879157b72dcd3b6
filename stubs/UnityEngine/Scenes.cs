// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes registered by the host, one loaded at a time.
namespace UnityEngine.SceneManagement
{
    /// <summary>A scene handle; valid while that scene is the loaded one.</summary>
    public struct Scene
    {
        private readonly int handle;
        internal Scene(int buildIndex) { handle = buildIndex + 1; }
        public int buildIndex { get { return handle - 1; } }
        public string name { get { return Engine.scenes.TryGetValue(buildIndex, out (string name, System.Action build) s) ? s.name : null; } }
        public bool isLoaded { get { return IsValid(); } }
        public bool IsValid() { return handle != 0 && buildIndex == Engine.activeScene; }
    }

    /// <summary>Scene loading: LoadScene takes effect at the start of the next frame.</summary>
    public class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { Engine.pendingScene = sceneBuildIndex; }
        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }

        /// <summary>The loaded scene of that name, or an invalid scene.</summary>
        public static Scene GetSceneByName(string name)
        {
            foreach (var pair in Engine.scenes)
            {
                if (pair.Value.name == name && pair.Key == Engine.activeScene) return new Scene(pair.Key);
            }
            return default(Scene);
        }
    }
}
