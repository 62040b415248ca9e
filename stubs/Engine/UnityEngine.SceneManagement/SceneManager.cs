// Stand-in for UnityEngine.SceneManagement.SceneManager: loading a scene by name (next frame); a Single load destroys the roots not kept by DontDestroyOnLoad; the scene events fire.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static int s_NextHandle = 1;
        static readonly List<Scene> s_Loaded = new List<Scene> { new Scene("Main", 1) };
        static Scene s_Active = s_Loaded[0];

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        /// <summary>The scene is loaded in the next frame, as Unity does; the operation completes then.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            EngineLoop.Schedule(() =>
            {
                Load(sceneName, mode);
                op.Complete();
                return true;
            });
            return op;
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            var scene = new Scene(sceneName, ++s_NextHandle);
            if (mode == LoadSceneMode.Single)
            {
                foreach (var root in SceneRuntime.Roots())
                {
                    if (!root.m_DontDestroyOnLoad)
                        SceneRuntime.DestroyNow(root);
                }
                var old = s_Loaded.ToArray();
                s_Loaded.Clear();
                s_Loaded.Add(scene);
                foreach (var s in old)
                    sceneUnloaded?.Invoke(s);
                var previous = s_Active;
                s_Active = scene;
                activeSceneChanged?.Invoke(previous, scene);
            }
            else
            {
                s_Loaded.Add(scene);
            }
            sceneLoaded?.Invoke(scene, mode);
        }

        // For a fresh start: one open scene again, no listeners.
        internal static void Reset()
        {
            s_Loaded.Clear();
            s_Active = new Scene("Main", ++s_NextHandle);
            s_Loaded.Add(s_Active);
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}
