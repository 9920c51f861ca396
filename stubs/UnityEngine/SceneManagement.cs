// Stand-in for the Unity engine (UnityEngine.SceneManagement): no scene files, a scene is a name loaded one frame after LoadSceneAsync.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded => SceneManager.IsLoaded(name);
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, AsyncOperation> scenes = new Dictionary<string, AsyncOperation>();
        static SceneManager() { Engine.reset += scenes.Clear; }

        internal static bool IsLoaded(string name) => name != null && scenes.TryGetValue(name, out var op) && op.isDone;

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) scenes.Clear();
            return scenes[sceneName] = new AsyncOperation(1);
        }

        public static bool UnloadScene(string sceneName)
        {
            if (IsLoaded(sceneName)) return scenes.Remove(sceneName);
            Debug.Log("Scene '" + sceneName + "' is not loaded");
            return false;
        }

        /// <summary>
        /// Any name yields a Scene here; Unity searches only loaded scenes and returns an invalid
        /// Scene otherwise.
        /// </summary>
        public static Scene GetSceneByName(string name) => new Scene { name = name };
    }
}
