// Stand-in for the PigeonCoopToolkit trail effect, written from the scripts' calls.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
    public class Trail : MonoBehaviour
    {
        public bool Emit;
    }
}
