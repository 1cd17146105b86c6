// Stand-in for the LeanTween tweening library: a small working tween engine, updated once a frame by
// the player loop after Update. Tweens move, turn, scale and colour objects or hand a value to a
// callback, with delays, eases, ping-pong loops, unscaled time and completion callbacks; a tween
// tied to an object ends with it, and cancel stops every tween tied to an object.
using System;
using System.Collections.Generic;
using UnityEngine;

// Holds nothing: it gives the scripts' `using DentedPixel;` a namespace to name.
namespace DentedPixel
{
    public class LeanDummy { }
}

public enum LeanTweenType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeOutQuint, easeOutBack }

public class LTSpline
{
    Vector3[] pts;

    // The first and last points only shape the curve; it runs through the others.
    public LTSpline(Vector3[] pts) { this.pts = pts; }

    internal Vector3 Point(float ratio)
    {
        int segments = pts.Length - 3;
        int i = Math.Min((int)(ratio * segments), segments - 1);
        float t = ratio * segments - i;
        Vector3 p0 = pts[i], p1 = pts[i + 1], p2 = pts[i + 2], p3 = pts[i + 3];
        return ((p1 * 2) + (p2 - p0) * t + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * (t * t) + (p1 * 3 - p0 - p2 * 3 + p3) * (t * t * t)) * 0.5f;
    }
}

public class LTDescr
{
    internal enum Kind { Value, Move, MoveLocal, MoveX, MoveLocalX, MoveSpline, Rotate, RotateLocal, RotateY, RotateZ, Scale, Color, Call }

    internal Kind kind;
    internal GameObject target;
    internal bool tied;
    internal float time, delay, elapsed;
    internal float fromValue, toValue;
    internal Vector3 from, to;
    internal Color fromColor, toColor;
    internal LTSpline spline;
    internal bool started, ignoreTimeScale, backwards;
    internal int passesLeft = 1;
    internal LeanTweenType ease;
    internal Action<float> onUpdate;
    internal Action onComplete;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setEaseInQuad() { return setEase(LeanTweenType.easeInQuad); }
    public LTDescr setEaseOutQuad() { return setEase(LeanTweenType.easeOutQuad); }
    public LTDescr setEaseInOutQuad() { return setEase(LeanTweenType.easeInOutQuad); }
    public LTDescr setEaseOutBack() { return setEase(LeanTweenType.easeOutBack); }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { ignoreTimeScale = useUnScaledTime; return this; }

    // There and back `loops` times.
    public LTDescr setLoopPingPong(int loops) { passesLeft = loops * 2; return this; }

    static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return -t * (t - 2);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
            case LeanTweenType.easeOutQuint: return 1 - (float)Math.Pow(1 - t, 5);
            case LeanTweenType.easeOutBack:
                const float s = 1.70158f;
                t -= 1;
                return t * t * ((s + 1) * t + s) + 1;
            default: return t;
        }
    }

    static float Nearest(float angle, float to)
    {
        while (angle - to > 180) angle -= 360;
        while (to - angle > 180) angle += 360;
        return angle;
    }

    void Begin()
    {
        started = true;
        Transform t = target != null ? target.transform : null;
        switch (kind)
        {
            case Kind.Move: from = t.position; break;
            case Kind.MoveLocal: from = t.localPosition; break;
            case Kind.MoveX: fromValue = t.position.x; break;
            case Kind.MoveLocalX: fromValue = t.localPosition.x; break;
            case Kind.Rotate: from = t.eulerAngles; break;
            case Kind.RotateLocal: from = t.localEulerAngles; break;
            case Kind.RotateY: fromValue = Nearest(t.localEulerAngles.y, toValue); break;
            case Kind.RotateZ: fromValue = Nearest(t.localEulerAngles.z, toValue); break;
            case Kind.Scale: from = t.localScale; break;
            case Kind.Color:
                Renderer r = target.GetComponentInChildren<Renderer>();
                fromColor = r != null && r.material != null ? r.material.color : Color.white;
                break;
        }
    }

    // Returns true when the tween has ended.
    internal bool Update()
    {
        if (tied && !target) return true;
        // In this stub, unscaled time advances a fixed 1/60 s per frame whatever the real frame
        // time, unlike LeanTween, which uses the actual unscaled frame time.
        float dt = ignoreTimeScale ? 1f / 60 : Time.deltaTime;
        if (delay > 0)
        {
            delay -= dt;
            if (delay > 0) return false;
            dt = -delay;
        }
        if (!started) Begin();
        elapsed += dt;
        float ratio = time > 0 ? Math.Min(1, elapsed / time) : 1;
        float e = Ease(ease, backwards ? 1 - ratio : ratio);
        float value = fromValue + (toValue - fromValue) * e;
        Transform t = target != null ? target.transform : null;
        switch (kind)
        {
            case Kind.Move: t.position = Vector3.Lerp(from, to, e); break;
            case Kind.MoveLocal: t.localPosition = Vector3.Lerp(from, to, e); break;
            case Kind.MoveX: t.position = new Vector3(value, t.position.y, t.position.z); break;
            case Kind.MoveLocalX: t.localPosition = new Vector3(value, t.localPosition.y, t.localPosition.z); break;
            case Kind.MoveSpline: t.position = spline.Point(e); break;
            case Kind.Rotate: t.eulerAngles = Vector3.Lerp(from, to, e); break;
            case Kind.RotateLocal: t.localEulerAngles = Vector3.Lerp(from, to, e); break;
            case Kind.RotateY: t.localEulerAngles = new Vector3(t.localEulerAngles.x, value, t.localEulerAngles.z); break;
            case Kind.RotateZ: t.localEulerAngles = new Vector3(t.localEulerAngles.x, t.localEulerAngles.y, value); break;
            case Kind.Scale: t.localScale = Vector3.Lerp(from, to, e); break;
            case Kind.Color:
                foreach (Renderer r in target.GetComponentsInChildren<Renderer>())
                    if (r.material != null) r.material.color = Color.Lerp(fromColor, toColor, e);
                break;
        }
        if (onUpdate != null && kind != LTDescr.Kind.Call) onUpdate(value);
        if (ratio < 1) return false;
        // A ping-pong loop count of -1 gives passesLeft -2, so here the tween ends after one pass,
        // unlike LeanTween, where -1 loops forever.
        if (--passesLeft > 0)
        {
            backwards = !backwards;
            elapsed = 0;
            return false;
        }
        if (onComplete != null) onComplete();
        return true;
    }
}

public static class LeanTween
{
    static List<LTDescr> tweens = new List<LTDescr>();

    static LTDescr Add(LTDescr.Kind kind, GameObject target, float time)
    {
        var d = new LTDescr { kind = kind, target = target, tied = target != null, time = time };
        tweens.Add(d);
        return d;
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = Add(LTDescr.Kind.Value, gameObject, time);
        d.fromValue = from;
        d.toValue = to;
        return d;
    }

    public static LTDescr value(float from, float to, float time) { return value(null, from, to, time); }

    static LTDescr To(LTDescr.Kind kind, GameObject gameObject, Vector3 to, float time)
    {
        LTDescr d = Add(kind, gameObject, time);
        d.to = to;
        return d;
    }

    static LTDescr To(LTDescr.Kind kind, GameObject gameObject, float to, float time)
    {
        LTDescr d = Add(kind, gameObject, time);
        d.toValue = to;
        return d;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) { return To(LTDescr.Kind.Move, gameObject, to, time); }
    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) { return To(LTDescr.Kind.MoveLocal, gameObject, to, time); }
    public static LTDescr moveX(GameObject gameObject, float to, float time) { return To(LTDescr.Kind.MoveX, gameObject, to, time); }
    public static LTDescr moveLocalX(GameObject gameObject, float to, float time) { return To(LTDescr.Kind.MoveLocalX, gameObject, to, time); }
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time) { return To(LTDescr.Kind.Rotate, gameObject, to, time); }
    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time) { return To(LTDescr.Kind.RotateLocal, gameObject, to, time); }
    public static LTDescr rotateY(GameObject gameObject, float to, float time) { return To(LTDescr.Kind.RotateY, gameObject, to, time); }
    public static LTDescr rotateZ(GameObject gameObject, float to, float time) { return To(LTDescr.Kind.RotateZ, gameObject, to, time); }
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) { return To(LTDescr.Kind.Scale, gameObject, to, time); }

    public static LTDescr moveSpline(GameObject gameObject, LTSpline to, float time)
    {
        LTDescr d = Add(LTDescr.Kind.MoveSpline, gameObject, time);
        d.spline = to;
        return d;
    }

    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        LTDescr d = Add(LTDescr.Kind.Color, gameObject, time);
        d.toColor = to;
        return d;
    }

    public static LTDescr delayedCall(float delayTime, Action callback) { return delayedCall(null, delayTime, callback); }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        LTDescr d = Add(LTDescr.Kind.Call, gameObject, delayTime);
        d.onComplete = callback;
        return d;
    }

    public static void cancel(GameObject gameObject)
    {
        if (!ReferenceEquals(gameObject, null)) tweens.RemoveAll(d => ReferenceEquals(d.target, gameObject));
    }

    internal static void Tick()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!tweens.Contains(d)) continue;
            bool done = true;
            try
            {
                done = d.Update();
            }
            catch (Exception e)
            {
                Player.LogException(e);
            }
            if (done) tweens.Remove(d);
        }
    }

    internal static void Clear() { tweens.Clear(); }
}
