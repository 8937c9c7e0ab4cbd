// Stand-in for Unity's UnityEngine.SceneManagement: scenes are names only, and LoadScene raises sceneLoaded.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single,
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName)
        {
            // Raised at once; Unity raises it after loading.
            if (sceneLoaded != null)
            {
                sceneLoaded(new Scene { name = sceneName }, LoadSceneMode.Single);
            }
        }
    }
}
