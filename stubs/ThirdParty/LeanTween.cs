// Replacement for LeanTween, written from the game's calls: alpha, move and value tweens advanced once per frame on Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType { notUsed, linear, easeInOutCubic }

public class LTDescr
{
    internal UnityEngine.Object target;
    internal Func<Vector3> get;
    internal Action<Vector3> set;
    internal Vector3 from, to;
    internal bool hasFrom, started;
    internal float time, delay, passed;
    internal LeanTweenType ease;
    public Action onComplete;

    public LTDescr setEase(LeanTweenType e) { ease = e; return this; }
    public LTDescr setDelay(float d) { delay = d; return this; }
    public LTDescr setFrom(Vector3 f) { from = f; hasFrom = true; return this; }

    // True when finished (the final value is set).
    internal bool Step(float dt)
    {
        passed += dt;
        if (passed < delay) return false;
        if (!started) { started = true; if (!hasFrom) from = get(); }
        float t = time > 0 ? (passed - delay) / time : 1;
        if (t >= 1) { set(to); return true; }
        if (ease == LeanTweenType.easeInOutCubic) t = t < .5f ? 4 * t * t * t : 1 - (float)Math.Pow(2 - 2 * t, 3) / 2;
        set(from + (to - from) * t);
        return false;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        Engine.frameUpdate += Update;
        Engine.reset += tweens.Clear;
    }

    static void Update()
    {
        float dt = Time.deltaTime;
        foreach (var d in tweens.ToArray())
        {
            if (!tweens.Contains(d)) continue;
            if (d.target == null) tweens.Remove(d);
            else if (d.Step(dt))
            {
                tweens.Remove(d);
                // Real LeanTween calls onComplete without a catch. Here a throwing callback is
                // logged, and the frame's remaining tweens still run.
                try { d.onComplete?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    static LTDescr Add(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 to, float time)
    {
        var d = new LTDescr { target = target, get = get, set = set, to = to, time = time };
        tweens.Add(d);
        return d;
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time) =>
        Add(canvasGroup, () => new Vector3(canvasGroup.alpha, 0, 0), v => canvasGroup.alpha = v.x, new Vector3(to, 0, 0), time);

    public static LTDescr alphaText(RectTransform rectTransform, float to, float time)
    {
        var t = rectTransform.GetComponent<Text>();
        return Add(t, () => new Vector3(t.color.a, 0, 0), v => { var c = t.color; c.a = v.x; t.color = c; }, new Vector3(to, 0, 0), time);
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, () => gameObject.transform.position, v => gameObject.transform.position = v, to, time);

    public static LTDescr value(GameObject gameObject, Action<float> callback, float from, float to, float time) =>
        Add(gameObject, null, v => callback(v.x), new Vector3(to, 0, 0), time).setFrom(new Vector3(from, 0, 0));
}
