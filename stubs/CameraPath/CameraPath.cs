// Stand-in for the Camera Path animation library (paths and their animator), written from the scripts' calls.
using System.Collections.Generic;
using UnityEngine;

public class CameraPathControlPoint
{
    public Vector3 worldPosition;
}

public class CameraPath : MonoBehaviour
{
    readonly List<CameraPathControlPoint> points = new List<CameraPathControlPoint>();
    float[] distances = new float[0];

    public CameraPathControlPoint this[int index]
    {
        get { return points[index]; }
    }

    public CameraPathControlPoint AddPoint(Vector3 worldPosition)
    {
        CameraPathControlPoint point = new CameraPathControlPoint { worldPosition = worldPosition };
        points.Add(point);
        RecalculateStoredValues();
        return point;
    }

    public void RecalculateStoredValues()
    {
        distances = new float[points.Count];
        for (int i = 1; i < points.Count; i++)
        {
            distances[i] = distances[i - 1] + Vector3.Distance(points[i - 1].worldPosition, points[i].worldPosition);
        }
    }

    internal Vector3 PointAt(float percentage)
    {
        int i = 1;
        float distance = percentage * distances[distances.Length - 1];
        while (i < distances.Length - 1 && distances[i] < distance)
        {
            i++;
        }
        if (i >= distances.Length)
        {
            return points[0].worldPosition;
        }
        float length = distances[i] - distances[i - 1];
        float t = length > 0 ? Mathf.Clamp01((distance - distances[i - 1]) / length) : 1;
        return points[i - 1].worldPosition * (1 - t) + points[i].worldPosition * t;
    }
}

public class CameraPathAnimator : MonoBehaviour
{
    public Transform animationObject;
    public float animationTime = 5;

    public float percentage { get; private set; }

    public bool isPlaying { get; private set; }

    public void Play()
    {
        isPlaying = true;
    }

    public void Pause()
    {
        isPlaying = false;
    }

    public void Stop()
    {
        isPlaying = false;
        percentage = 0;
    }

    void Update()
    {
        if (!isPlaying)
        {
            return;
        }
        percentage = Mathf.Min(1, percentage + Time.deltaTime / animationTime);
        isPlaying = percentage < 1;
        if (animationObject != null)
        {
            animationObject.position = GetComponent<CameraPath>().PointAt(percentage);
        }
    }
}
