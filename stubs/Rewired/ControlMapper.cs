// Stand-in for Rewired's input-remapping screen, written from the scripts' calls.
using UnityEngine;

namespace Rewired.UI.ControlMapper
{
    public class ControlMapper : MonoBehaviour
    {
        public bool isOpen { get; private set; }

        public void Open()
        {
            isOpen = true;
        }

        public void Close(bool save)
        {
            isOpen = false;
        }
    }
}
