// Stand-in for iTween (not iTween): tweens of position, rotation and scale run by a component added to the target, one step each frame.
// Keys read: position / x / y / z / path / movetopath / speed (MoveTo); amount / x / y / z (RotateBy, in whole
// turns, and PunchScale); scale / x / y / z (ScaleFrom); time (default 1), delay, easetype (EaseType or its name;
// default easeOutExpo), ignoretimescale, looptype ("loop" or LoopType.loop), islocal; onupdate / onupdatetarget / onupdateparams and
// oncomplete / oncompletetarget / oncompleteparams (a method called by name, as SendMessage does, on the target
// object, else on the tweened one). A new tween of the same kind on an object replaces the running one.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutQuad,
        easeOutExpo
    }

    public enum LoopType
    {
        none,
        loop
    }

    enum Kind
    {
        Move,
        Rotate,
        ScaleFrom,
        PunchScale
    }

    // Tween state (not copied by Instantiate: a copied component without it removes itself).
    [NonSerialized] Kind kind;
    [NonSerialized] Hashtable args;
    [NonSerialized] float duration;
    [NonSerialized] float delay;
    [NonSerialized] float elapsed;
    [NonSerialized] EaseType ease;
    [NonSerialized] bool loop;
    [NonSerialized] bool isLocal;
    [NonSerialized] bool ignoreTimeScale;
    [NonSerialized] bool begun;
    [NonSerialized] bool done;

    [NonSerialized] Vector3[] points;   // Move: the path (two points for a plain move), in local or world space
    [NonSerialized] float[] lengths;    // Move: cumulative length along the path
    [NonSerialized] Vector3 from;       // Rotate: start euler angles; ScaleFrom: start scale; PunchScale: rest scale
    [NonSerialized] Vector3 delta;      // Rotate: degrees to turn; ScaleFrom: end scale; PunchScale: amount

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        if (args.Length % 2 != 0) throw new ArgumentException("iTween.Hash needs key/value pairs");
        for (int i = 0; i < args.Length; i += 2) table[args[i].ToString()] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, args); }
    public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, Kind.ScaleFrom, args); }
    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, Kind.PunchScale, args); }

    static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        if (target == null) return;
        args = new Hashtable(args ?? new Hashtable(), StringComparer.OrdinalIgnoreCase);
        foreach (iTween running in target.GetComponents<iTween>())
        {
            if (!running.done && SameProperty(running.kind, kind))
            {
                running.done = true;
                Destroy(running);
            }
        }
        iTween t = target.AddComponent<iTween>();
        t.Setup(kind, args);
    }

    static bool SameProperty(Kind a, Kind b)
    {
        bool scaleA = a == Kind.ScaleFrom || a == Kind.PunchScale;
        bool scaleB = b == Kind.ScaleFrom || b == Kind.PunchScale;
        return a == b || (scaleA && scaleB);
    }

    void Setup(Kind tweenKind, Hashtable tweenArgs)
    {
        kind = tweenKind;
        args = tweenArgs;
        duration = Number("time", 1f);
        delay = Number("delay", 0f);
        isLocal = args["islocal"] is bool b && b;
        ignoreTimeScale = args["ignoretimescale"] is bool u && u;
        ease = EaseOf(args["easetype"]);
        object lt = args["looptype"];
        loop = lt != null && string.Equals(lt.ToString(), "loop", StringComparison.OrdinalIgnoreCase);

        if (kind == Kind.ScaleFrom)
        {
            // a "from" tween shows its start value at once
            delta = transform.localScale;
            from = VectorArg("scale", delta);
            transform.localScale = from;
        }
    }

    void Update()
    {
        if (done) return;
        if (args == null)
        {
            done = true;
            Destroy(this);
            return;
        }
        elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (elapsed < delay) return;
        if (!begun)
        {
            Begin();
            begun = true;
        }
        float t = duration <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / duration);
        Apply(t);
        Callback("onupdate");
        if (t < 1f) return;
        if (loop && duration > 0f)
        {
            elapsed -= duration;
            Apply(0f);
            return;
        }
        done = true;
        Callback("oncomplete");
        Destroy(this);
    }

    void Begin()
    {
        switch (kind)
        {
            case Kind.Move:
                Vector3 start = isLocal ? transform.localPosition : transform.position;
                var list = new List<Vector3>();
                if (args["path"] is IEnumerable path)
                {
                    bool moveToPath = !(args["movetopath"] is bool m) || m;
                    if (moveToPath) list.Add(start);
                    foreach (object p in path)
                    {
                        if (p is Vector3 v) list.Add(v);
                        else if (p is Transform pt) list.Add(isLocal ? pt.localPosition : pt.position);
                    }
                }
                else
                {
                    list.Add(start);
                    list.Add(VectorArg("position", start));
                }
                if (list.Count == 0) list.Add(start);
                points = list.ToArray();
                lengths = new float[points.Length];
                for (int i = 1; i < points.Length; i++) lengths[i] = lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
                if (args.ContainsKey("speed"))
                {
                    float speed = Number("speed", 1f);
                    duration = speed > 0f ? lengths[lengths.Length - 1] / speed : 0f;
                }
                break;
            case Kind.Rotate:
                from = transform.localEulerAngles;
                delta = VectorArg("amount", Vector3.zero) * 360f;
                break;
            case Kind.PunchScale:
                from = transform.localScale;
                delta = VectorArg("amount", Vector3.zero);
                break;
        }
    }

    void Apply(float t)
    {
        switch (kind)
        {
            case Kind.Move:
                Vector3 p = PointAt(Ease(t) * lengths[lengths.Length - 1]);
                if (isLocal) transform.localPosition = p;
                else transform.position = p;
                break;
            case Kind.Rotate:
                transform.localEulerAngles = from + delta * Ease(t);
                break;
            case Kind.ScaleFrom:
                transform.localScale = Vector3.Lerp(from, delta, Ease(t));
                break;
            case Kind.PunchScale:
                transform.localScale = from + delta * Punch(t);
                break;
        }
    }

    Vector3 PointAt(float distance)
    {
        if (points.Length == 1) return points[0];
        for (int i = 1; i < points.Length; i++)
        {
            if (distance <= lengths[i] || i == points.Length - 1)
            {
                float seg = lengths[i] - lengths[i - 1];
                float f = seg <= 0f ? 1f : Mathf.Clamp01((distance - lengths[i - 1]) / seg);
                return Vector3.Lerp(points[i - 1], points[i], f);
            }
        }
        return points[points.Length - 1];
    }

    float Ease(float t)
    {
        switch (ease)
        {
            case EaseType.easeOutQuad: return -t * (t - 2f);
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            default: return t;
        }
    }

    // A shake that starts outward and dies away: 0 at both ends.
    static float Punch(float t)
    {
        if (t <= 0f || t >= 1f) return 0f;
        return Mathf.Sin(t * Mathf.PI * 6f) * (1f - t) * (1f - t);
    }

    static EaseType EaseOf(object value)
    {
        if (value is EaseType e) return e;
        if (value != null && Enum.TryParse(value.ToString(), true, out EaseType parsed)) return parsed;
        return EaseType.easeOutExpo;
    }

    float Number(string key, float fallback)
    {
        object v = args[key];
        return v == null ? fallback : Convert.ToSingle(v);
    }

    // A Vector3 key (or a Transform), else the x / y / z keys over the fallback.
    Vector3 VectorArg(string key, Vector3 fallback)
    {
        object v = args[key];
        if (v is Vector3 v3) return v3;
        if (v is Vector2 v2) return new Vector3(v2.x, v2.y, fallback.z);
        if (v is Transform tr) return isLocal ? tr.localPosition : tr.position;
        Vector3 r = fallback;
        if (args.ContainsKey("x")) r.x = Number("x", r.x);
        if (args.ContainsKey("y")) r.y = Number("y", r.y);
        if (args.ContainsKey("z")) r.z = Number("z", r.z);
        return r;
    }

    void Callback(string key)
    {
        string method = args[key] as string;
        if (string.IsNullOrEmpty(method)) return;
        GameObject target = args[key + "target"] as GameObject;
        if (target == null) target = gameObject;
        StandIn.Host.SendMessageTo(target, method, args[key + "params"]);
    }
}
