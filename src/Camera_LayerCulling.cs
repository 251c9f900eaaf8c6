/*
 * Sets per-layer cull distances on the main camera once, at Start.
 */
using UnityEngine;

public class Camera_LayerCulling : MonoBehaviour 
{
    public float detailCullDistance = 100;
    public float coinCullDistance = 200;
    public float boxCullDistance = 200;
    public float enemyCullDistance = 250;

    void Start() 
    {
        // Layers left at zero keep the camera's far clip plane as their cull distance; the array
        // must hold 32 entries, one per layer.
        float[] distances = new float[32];

        // Match these to your layers
        distances[13] = detailCullDistance; // Details
        distances[14] = boxCullDistance; // Boxes
        distances[15] = coinCullDistance; // Coins
        distances[9] = enemyCullDistance; // Enemies

        Camera.main.layerCullDistances = distances;
    }
}
