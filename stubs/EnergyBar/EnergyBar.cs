// Stand-in for the Energy Bar Toolkit's bar component, written from the scripts' calls.
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
    public int valueCurrent, valueMin, valueMax;
}
