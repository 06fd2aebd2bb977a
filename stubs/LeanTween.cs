// Replaces LeanTween, the tweening library: a small working replacement written from the game's
// calls. Tweens advance every frame on unscaled time, driven by a hidden object's Update.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType { linear, easeOutBack, easeInBack, easeOutElastic }

public class LTDescr
{
    internal GameObject target;
    internal bool hasTarget, started, paused, removed;
    internal float time, delay, passed;
    internal Action begin;
    internal Action<float> apply;
    internal float from, to = 1f;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal bool pingPong;
    internal int repeat = 1;
    Action onStart, onComplete;
    Action<float> onUpdate;
    internal Action<Color> onColorUpdate;

    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setOnStart(Action onStart) { this.onStart = onStart; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<Color> onUpdate) { onColorUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
    public LTDescr setLoopPingPong() { pingPong = true; return this; }
    public LTDescr setRepeat(int repeat) { this.repeat = repeat; return this; }

    /// <summary>Advances by dt; returns true when the tween has ended.</summary>
    internal bool Advance(float dt)
    {
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f)
                return false;
            dt = -delay;
        }
        if (!started)
        {
            started = true;
            begin?.Invoke();
            onStart?.Invoke();
        }
        passed += dt;
        bool cycleEnd = passed >= time;
        float ratio = cycleEnd || time <= 0f ? 1f : passed / time;
        float value = from + (to - from) * Ease(ratio);
        apply?.Invoke(value);
        onUpdate?.Invoke(value);
        if (!cycleEnd)
            return false;
        passed = time > 0f ? passed - time : 0f;
        if (pingPong)
        {
            (from, to) = (to, from);
            return false;
        }
        if (repeat != 1)
        {
            if (repeat > 1)
                repeat--;
            // Calls onComplete after every cycle of a repeat, and again when the last cycle ends.
            // LeanTween by default calls it only at the end, unless setOnCompleteOnRepeat is set.
            onComplete?.Invoke();
            return false;
        }
        return true;
    }

    internal void Complete() => onComplete?.Invoke();

    float Ease(float t)
    {
        const float c1 = 1.70158f, c3 = c1 + 1f;
        switch (ease)
        {
            case LeanTweenType.easeOutBack:
                return 1f + c3 * (t - 1f) * (t - 1f) * (t - 1f) + c1 * (t - 1f) * (t - 1f);
            case LeanTweenType.easeInBack:
                return c3 * t * t * t - c1 * t * t;
            case LeanTweenType.easeOutElastic:
                return t <= 0f || t >= 1f ? t : MathF.Pow(2f, -10f * t) * MathF.Sin((t * 10f - 0.75f) * (2f * MathF.PI / 3f)) + 1f;
            default:
                return t;
        }
    }
}

public class LeanTween
{
    /// <summary>
    /// Grows without a cap, unlike LeanTween, which keeps a fixed pool of tween slots (400 unless
    /// init sets more) and logs an error when they run out.
    /// </summary>
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static GameObject driver;

    /// <summary>The hidden object whose Update drives the tweens, kept across scenes.</summary>
    class Driver : MonoBehaviour
    {
        /// <summary>
        /// Always unscaled, unlike LeanTween, whose tweens follow Time.timeScale unless
        /// setIgnoreTimeScale(true) is set, so here a timeScale of 0 does not stop them.
        /// </summary>
        void Update() => LeanTween.Update(Time.unscaledDeltaTime);
    }

    static LTDescr Add(GameObject target, float time)
    {
        if (driver == null)
        {
            driver = new GameObject("LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(driver);
            driver.AddComponent<Driver>();
        }
        var tween = new LTDescr { target = target, hasTarget = target != null, time = time };
        tweens.Add(tween);
        return tween;
    }

    static void Update(float dt)
    {
        foreach (LTDescr tween in tweens.ToList())
        {
            if (tween.removed || tween.paused)
                continue;
            if (tween.hasTarget && tween.target == null)
            {
                Remove(tween);
                continue;
            }
            if (tween.Advance(dt) && !tween.removed)
            {
                Remove(tween);
                tween.Complete();
            }
        }
    }

    internal static void Clear() => tweens.Clear();

    static void Remove(LTDescr tween)
    {
        tween.removed = true;
        tweens.Remove(tween);
    }

    public static LTDescr move(RectTransform rt, Vector2 to, float time)
    {
        LTDescr tween = Add(rt.gameObject, time);
        Vector2 from = Vector2.zero;
        tween.begin = () => from = rt.anchoredPosition;
        tween.apply = r => rt.anchoredPosition = from + (to - from) * r;
        return tween;
    }

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        LTDescr tween = Add(go, time);
        Vector3 from = Vector3.zero;
        tween.begin = () => from = go.transform.position;
        tween.apply = r => go.transform.position = from + (to - from) * r;
        return tween;
    }

    public static LTDescr moveY(RectTransform rt, float to, float time)
    {
        LTDescr tween = Add(rt.gameObject, time);
        float from = 0f;
        tween.begin = () => from = rt.anchoredPosition.y;
        tween.apply = r => rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, from + (to - from) * r);
        return tween;
    }

    /// <summary>The color of the Image or text on the object.</summary>
    public static LTDescr color(RectTransform rt, Color to, float time)
    {
        LTDescr tween = Add(rt.gameObject, time);
        Graphic graphic = rt.GetComponent<Graphic>();
        Color from = Color.white;
        tween.begin = () => from = graphic.color;
        tween.apply = r => graphic.color = Color.Lerp(from, to, r);
        return tween;
    }

    public static LTDescr value(float from, float to, float time) => value(null, from, to, time);

    public static LTDescr value(GameObject go, float from, float to, float time)
    {
        LTDescr tween = Add(go, time);
        tween.from = from;
        tween.to = to;
        return tween;
    }

    public static LTDescr value(GameObject go, Color from, Color to, float time)
    {
        LTDescr tween = Add(go, time);
        tween.apply = r => tween.onColorUpdate?.Invoke(Color.Lerp(from, to, r));
        return tween;
    }

    public static LTDescr delayedCall(float delay, Action callback) => delayedCall(null, delay, callback);

    public static LTDescr delayedCall(GameObject go, float delay, Action callback) => Add(go, delay).setOnComplete(callback);

    public static void cancel(GameObject go)
    {
        foreach (LTDescr tween in tweens.Where(t => t.target == go && t.hasTarget).ToList())
            Remove(tween);
    }

    public static void cancel(RectTransform rt) => cancel(rt.gameObject);

    public static void cancelAll()
    {
        foreach (LTDescr tween in tweens.ToList())
            Remove(tween);
    }

    /// <summary>Pauses the tweens that exist now; tweens made later run.</summary>
    public static void pauseAll() => tweens.ForEach(t => t.paused = true);

    public static void resumeAll() => tweens.ForEach(t => t.paused = false);

    public static bool isTweening(GameObject go) => tweens.Any(t => t.hasTarget && t.target == go);

    public static bool isTweening(RectTransform rt) => isTweening(rt.gameObject);
}
