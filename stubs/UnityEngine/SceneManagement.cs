// Stand-in for UnityEngine.SceneManagement: scenes are the builders the driver registered;
// loading destroys the active scene's objects (not DontDestroyOnLoad ones) at the end of the frame.
using System.Linq;
using Stubs;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly Engine.SceneData m_Data;
        internal Scene(Engine.SceneData data) { m_Data = data; }
        public string name { get { return m_Data == null ? null : m_Data.name; } }
        public int buildIndex { get { return m_Data == null ? -1 : m_Data.buildIndex; } }
        public bool IsValid() { return m_Data != null; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(Engine.ActiveScene); }
        public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestLoad(sceneBuildIndex); }
        /// <summary>
        /// mode is ignored: Additive replaces the active scene like Single, where Unity keeps open
        /// scenes; the async overload ignores it too.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestLoad(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestLoad(sceneName); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.RequestLoad(sceneBuildIndex); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.RequestLoad(sceneName); }
    }
}
