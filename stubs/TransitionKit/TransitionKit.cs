// Stand-in for the Prime31 TransitionKit screen-transition library, written from the scripts' calls.
using System;
using System.Collections;
using UnityEngine;

namespace Prime31.TransitionKit
{
    public interface TransitionKitDelegate
    {
        float duration { get; }
    }

    public class ImageMaskTransition : TransitionKitDelegate
    {
        public Texture2D maskTexture;
        public Color backgroundColor;

        public float duration { get; set; } = 0.5f;
    }

    public class TransitionKit : MonoBehaviour
    {
        static TransitionKit current;

        public static event Action onScreenObscured;
        public static event Action onTransitionComplete;

        public static TransitionKit instance
        {
            get
            {
                if (current == null)
                {
                    GameObject go = new GameObject("TransitionKit");
                    DontDestroyOnLoad(go);
                    current = go.AddComponent<TransitionKit>();
                }
                return current;
            }
        }

        public void transitionWithDelegate(TransitionKitDelegate transitionKitDelegate)
        {
            StartCoroutine(Run(transitionKitDelegate.duration));
        }

        IEnumerator Run(float duration)
        {
            yield return new WaitForSeconds(duration / 2);
            onScreenObscured?.Invoke();
            yield return new WaitForSeconds(duration / 2);
            onTransitionComplete?.Invoke();
        }

        internal static void HostReset()
        {
            onScreenObscured = null;
            onTransitionComplete = null;
            current = null;
        }
    }
}
