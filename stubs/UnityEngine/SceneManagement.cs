// Stand-in for the engine's scene loading (UnityEngine.SceneManagement): build indexes, loads and sceneLoaded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        // Loads started this frame: they activate at its end unless activation was held back.
        internal static readonly List<AsyncOperation> started = new List<AsyncOperation>();
        internal int sceneIndex;
        internal bool loaded;
        bool activate = true;

        /// <summary>
        /// Setting it true schedules the scene at once, with no load running in between, unlike
        /// Unity, where an async load progresses over frames before it activates.
        /// </summary>
        public bool allowSceneActivation
        {
            get { return activate; }
            set
            {
                activate = value;
                if (value && !loaded)
                {
                    loaded = true;
                    Engine.pendingScene = sceneIndex;
                }
            }
        }

        internal static void HostEndFrame()
        {
            foreach (AsyncOperation operation in started.ToArray())
            {
                operation.allowSceneActivation = operation.activate;
            }
            started.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.pendingScene = sceneBuildIndex;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            AsyncOperation operation = new AsyncOperation { sceneIndex = sceneBuildIndex };
            AsyncOperation.started.Add(operation);
            return operation;
        }

        internal static void Reset()
        {
            sceneLoaded = null;
            active = default(Scene);
            AsyncOperation.started.Clear();
        }

        // Unloads everything not kept, then lets the host build the new scene; its objects wake once built.
        internal static void Load(int index)
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.transform.parent == null && !go.keepOnLoad)
                {
                    Engine.DestroyNow(go);
                }
            }
            Engine.destroyQueue.RemoveAll(entry => !entry.Key);
            // The name is built from the index here; Unity uses the scene asset's name.
            active = new Scene { buildIndex = index, name = "Scene" + index };
            Engine.deferAwake = true;
            try
            {
                sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            }
            finally
            {
                Engine.deferAwake = false;
            }
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    Engine.Activate(go);
                }
            }
        }
    }
}
