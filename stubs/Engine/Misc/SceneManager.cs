// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager and LoadSceneMode (plain: records which scenes were asked for
// and counts them as loaded; no scene content is loaded). Host-facing: requestedScenes, and the sceneLoaded event to build a
// scene's objects when it is asked for.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        private static readonly List<string> loaded = new List<string>();

        /// <summary>Every scene name passed to LoadScene, in order.</summary>
        public static readonly List<string> requestedScenes = new List<string>();

        /// <summary>Raised after LoadScene has recorded a scene.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(Scene.ActiveName, true);

        /// <summary>The loaded scene of that name, or a scene that is not loaded.</summary>
        public static Scene GetSceneByName(string name) =>
            name == Scene.ActiveName || loaded.Contains(name) ? new Scene(name, true) : new Scene(null, false);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            requestedScenes.Add(sceneName);
            if (mode == LoadSceneMode.Single)
            {
                loaded.Clear();
                Scene.ActiveName = sceneName;
            }
            else if (!loaded.Contains(sceneName)) loaded.Add(sceneName);
            sceneLoaded?.Invoke(new Scene(sceneName, true), mode);
        }
    }
}
