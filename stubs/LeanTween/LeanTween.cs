// Stand-in for the LeanTween tweening library, written from the scripts' calls.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeInQuad,
    easeOutQuad,
    easeInOutQuad,
    easeOutSine,
    easeInOutBack
}

public class LTDescr
{
    internal GameObject target;
    internal float time;
    internal double passed;
    internal LeanTweenType ease;
    internal Action<float> write;

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    internal float Eased(float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeOutQuad:
                return t * (2 - t);
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
            case LeanTweenType.easeOutSine:
                return (float)Math.Sin(t * Math.PI / 2);
            case LeanTweenType.easeInOutBack:
                const float s = 1.70158f * 1.525f;
                return t < 0.5f
                    ? 2 * t * t * ((s + 1) * 2 * t - s)
                    : 1 + 2 * (t - 1) * (t - 1) * ((s + 1) * 2 * (t - 1) + s);
            default:
                return t;
        }
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LTDescr Add(GameObject gameObject, float time, Action<float> write)
    {
        LTDescr tween = new LTDescr { target = gameObject, time = time, write = write };
        tweens.Add(tween);
        return tween;
    }

    static float Mix(float from, float to, float f)
    {
        return from * (1 - f) + to * f;
    }

    static Vector3 Mix(Vector3 from, Vector3 to, float f)
    {
        return from * (1 - f) + to * f;
    }

    public static LTDescr value(GameObject gameObject, Action<float> onUpdate, float from, float to, float time)
    {
        return Add(gameObject, time, f => onUpdate(Mix(from, to, f)));
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = t.position;
        return Add(gameObject, time, f => t.position = Mix(from, to, f));
    }

    public static LTDescr move(GameObject gameObject, Transform to, float time)
    {
        return move(gameObject, to.position, time);
    }

    public static LTDescr rotate(GameObject gameObject, Vector3 toEuler, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = t.eulerAngles;
        Vector3 delta = toEuler - from;
        Vector3 to = from + new Vector3(Shortest(delta.x), Shortest(delta.y), Shortest(delta.z));
        return Add(gameObject, time, f => t.eulerAngles = f == 1 ? toEuler : Mix(from, to, f));
    }

    static float Shortest(float degrees)
    {
        return ((degrees % 360 + 540) % 360) - 180;
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = t.localScale;
        return Add(gameObject, time, f => t.localScale = Mix(from, to, f));
    }

    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float degrees, float time)
    {
        Transform t = gameObject.transform;
        Quaternion from = t.localRotation;
        Vector3 n = axis.normalized;
        return Add(gameObject, time, f =>
        {
            double half = degrees * f * Math.PI / 360;
            float sin = (float)Math.Sin(half);
            t.localRotation = from * new Quaternion(n.x * sin, n.y * sin, n.z * sin, (float)Math.Cos(half));
        });
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        float from = canvasGroup.alpha;
        return Add(canvasGroup.gameObject, time, f => canvasGroup.alpha = Mix(from, to, f));
    }

    public static bool isTweening(GameObject gameObject)
    {
        return tweens.Exists(tween => ReferenceEquals(tween.target, gameObject));
    }

    public static void cancel(GameObject gameObject)
    {
        tweens.RemoveAll(tween => ReferenceEquals(tween.target, gameObject));
    }

    public static void reset()
    {
        tweens.Clear();
    }

    internal static void HostTick()
    {
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (!tweens.Contains(tween))
            {
                continue;
            }
            if (tween.target == null)
            {
                tweens.Remove(tween);
                continue;
            }
            tween.passed += Time.deltaTime;
            bool done = tween.passed >= tween.time;
            if (done)
            {
                tweens.Remove(tween);
            }
            tween.write(done ? 1 : tween.Eased((float)(tween.passed / tween.time)));
        }
    }

    internal static void HostReset()
    {
        tweens.Clear();
    }
}
