/*
 * Returns true when the transform's position lies within range of point, the boundary included.
 */
using UnityEngine;

public static class Get
{
    public static bool IsInRange(Transform transform, Vector3 point, float range)
    {
        return Vector3.Distance(transform.position, point) <= range;
    }
}
