// The engine host's own calls (no script calls these): load scenes, step frames, press input, make prefabs, reset.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static readonly List<string> Errors = new List<string>();

        public static void Reset()
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                Engine.DestroyNow(go);
            }
            Engine.objects.Clear();
            Engine.coroutines.Clear();
            Engine.destroyQueue.Clear();
            Engine.pendingScene = null;
            Engine.deferAwake = false;
            Engine.time = Engine.fixedTime = Engine.unscaledTime = 0;
            Engine.frame = 0;
            Time.timeScale = 1f;
            Physics.Reset();
            SceneManager.Reset();
            Application.HostReset();
            Cursor.HostReset();
            EventSystems.EventSystem.HostReset();
            Input.HostReset();
            Rewired.ReInput.HostReset();
            LeanTween.HostReset();
            SoundManager.HostReset();
            PathologicalGames.PoolManager.HostReset();
            Prime31.TransitionKit.TransitionKit.HostReset();
            RenderSettings.HostReset();
            Screen.HostReset();
            Random.HostReset();
            Errors.Clear();
        }

        public static string SaveFolder
        {
            get { return Application.persistentDataPath; }
            set { Application.persistentDataPath = value; }
        }

        public static string DataFolder
        {
            get { return Application.dataPath; }
            set { Application.dataPath = value; }
        }

        // Loads a build index at once; SceneManager.sceneLoaded lets the host build it.
        public static void LoadScene(int index)
        {
            SceneManager.Load(index);
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.Frame();
            }
        }

        public static void Run(float seconds)
        {
            Step(Mathf.Max(1, Mathf.RoundToInt(seconds / Engine.FrameLength)));
        }

        // An action's value holds from the next frame until it is set again.
        public static void SetAction(string action, float value)
        {
            Rewired.ReInput.HostSet(action, value);
        }

        public static void SetController(Rewired.ControllerType type)
        {
            Rewired.ReInput.HostSetController(type);
        }

        // The key is down during the next frame only.
        public static void PressKey(KeyCode key)
        {
            Input.HostPress(key);
        }

        // A GameObject kept out of the scene: no messages, not found, turned live by Instantiate.
        public static GameObject Prefab(string name)
        {
            return new GameObject(name, false);
        }
    }
}
