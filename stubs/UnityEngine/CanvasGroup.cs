// Stand-in for the engine's UI canvas group (UnityEngine.CanvasGroup), written from the scripts' calls.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
