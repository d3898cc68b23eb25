// Stand-in for the iTween tweening library: MoveTo, ScaleBy, RotateBy and ShakeRotation tween the transform in Update and send onstart/onupdate/oncomplete messages.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce, easeInOutBounce,
        easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
    }

    public string type;
    public float time = 1f, delay;
    public bool isLocal, ignoreTimeScale;
    public EaseType easeType = EaseType.easeOutExpo;
    Hashtable args;
    float elapsed;
    bool started;
    Vector3 from, to, amount;
    System.Random shakeRandom;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, "move", args);
    public static void ScaleBy(GameObject target, Hashtable args) => Launch(target, "scale", args);
    public static void RotateBy(GameObject target, Hashtable args) => Launch(target, "rotate", args);
    public static void ShakeRotation(GameObject target, Hashtable args) => Launch(target, "shake", args);
    public static void ShakeRotation(GameObject target, Vector3 amount, float time) => ShakeRotation(target, Hash("amount", amount, "time", time));

    // A new tween replaces a running one of the same kind on the object.
    static void Launch(GameObject target, string type, Hashtable args)
    {
        // Keys the stub never reads, such as looptype, are ignored, so a tween always runs once,
        // while iTween can loop or ping-pong.
        if (target == null) return;
        args = args ?? new Hashtable();
        foreach (var old in target.GetComponents<iTween>())
            if (old.type == type) Destroy(old);
        var t = target.AddComponent<iTween>();
        t.type = type;
        t.args = args;
        if (args.Contains("time")) t.time = Convert.ToSingle(args["time"]);
        else if (args.Contains("speed")) t.time = 1f;
        if (args.Contains("delay")) t.delay = Convert.ToSingle(args["delay"]);
        if (args.Contains("islocal")) t.isLocal = Convert.ToBoolean(args["islocal"]);
        if (args.Contains("ignoretimescale")) t.ignoreTimeScale = Convert.ToBoolean(args["ignoretimescale"]);
        if (args.Contains("easetype"))
        {
            var e = args["easetype"];
            t.easeType = e is EaseType et ? et : (EaseType)Enum.Parse(typeof(EaseType), e.ToString(), true);
        }
        else if (type == "shake") t.easeType = EaseType.linear;
    }

    Vector3 Current
    {
        get
        {
            switch (type)
            {
                case "move": return isLocal ? transform.localPosition : transform.position;
                case "scale": return transform.localScale;
                default: return isLocal ? transform.localEulerAngles : transform.eulerAngles;
            }
        }
        set
        {
            switch (type)
            {
                case "move": if (isLocal) transform.localPosition = value; else transform.position = value; break;
                case "scale": transform.localScale = value; break;
                default: if (isLocal) transform.localEulerAngles = value; else transform.eulerAngles = value; break;
            }
        }
    }

    Vector3 VectorArg(string key, Vector3 fallback)
    {
        if (args.Contains(key))
        {
            var v = args[key];
            if (v is Vector3 v3) return v3;
            if (v is Vector2 v2) return new Vector3(v2.x, v2.y, fallback.z);
            if (v is Transform tr) return isLocal ? tr.localPosition : tr.position;
        }
        if (args.Contains("x")) fallback.x = Convert.ToSingle(args["x"]);
        if (args.Contains("y")) fallback.y = Convert.ToSingle(args["y"]);
        if (args.Contains("z")) fallback.z = Convert.ToSingle(args["z"]);
        return fallback;
    }

    void Begin()
    {
        started = true;
        from = Current;
        switch (type)
        {
            case "move": to = VectorArg("position", from); break;
            case "scale": amount = VectorArg("amount", Vector3.one); to = new Vector3(from.x * amount.x, from.y * amount.y, from.z * amount.z); break;
            case "rotate": amount = VectorArg("amount", Vector3.zero); to = from + amount * 360f; break;
            case "shake": amount = VectorArg("amount", Vector3.zero); to = from; shakeRandom = new System.Random(GetInstanceID()); break;
        }
        Send("onstart");
    }

    void Update()
    {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!started)
        {
            delay -= dt;
            if (delay > 0f) return;
            Begin();
            dt = -delay;
        }
        elapsed += dt;
        float p = time <= 0f ? 1f : Mathf.Clamp01(elapsed / time);
        if (type == "shake")
        {
            float k = 1f - p;
            Func<float, float> r = a => ((float)shakeRandom.NextDouble() * 2f - 1f) * a * k;
            Current = p >= 1f ? from : from + new Vector3(r(amount.x), r(amount.y), r(amount.z));
        }
        else
        {
            float e = Ease(easeType, p);
            Current = from + (to - from) * e;
        }
        Send("onupdate");
        if (p >= 1f)
        {
            Current = to;
            Send("oncomplete");
            Destroy(this);
        }
    }

    void Send(string key)
    {
        if (!args.Contains(key) || args[key] == null) return;
        var target = args.Contains(key + "target") ? args[key + "target"] as GameObject : null;
        if (target == null) target = gameObject;
        string method = args[key].ToString();
        bool hasParam = args.Contains(key + "params");
        object param = hasParam ? args[key + "params"] : null;
        // As SendMessage with DontRequireReceiver: every script on the target with that method, by name, any access level.
        foreach (var mb in target.GetComponents<MonoBehaviour>())
        {
            if (mb == null) continue;
            for (var ty = mb.GetType(); ty != null && ty != typeof(MonoBehaviour); ty = ty.BaseType)
            {
                var m = Array.Find(ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                    mi => mi.Name == method && mi.GetParameters().Length <= 1);
                if (m == null) continue;
                m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { param } : null);
                break;
            }
        }
    }

    static float Ease(EaseType t, float x)
    {
        const float s = 1.70158f;
        switch (t)
        {
            case EaseType.linear: return x;
            case EaseType.easeInQuad: return In(x, 2); case EaseType.easeOutQuad: return Out(x, 2); case EaseType.easeInOutQuad: return InOut(x, 2);
            case EaseType.easeInCubic: return In(x, 3); case EaseType.easeOutCubic: return Out(x, 3); case EaseType.easeInOutCubic: return InOut(x, 3);
            case EaseType.easeInQuart: return In(x, 4); case EaseType.easeOutQuart: return Out(x, 4); case EaseType.easeInOutQuart: return InOut(x, 4);
            case EaseType.easeInQuint: return In(x, 5); case EaseType.easeOutQuint: return Out(x, 5); case EaseType.easeInOutQuint: return InOut(x, 5);
            case EaseType.easeInSine: return 1f - Mathf.Cos(x * Mathf.PI / 2f);
            case EaseType.easeOutSine: return Mathf.Sin(x * Mathf.PI / 2f);
            case EaseType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * x) - 1f) / 2f;
            case EaseType.easeInExpo: return x <= 0f ? 0f : Mathf.Pow(2f, 10f * (x - 1f));
            case EaseType.easeOutExpo: return x >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * x);
            case EaseType.easeInOutExpo: return x < 0.5f ? Ease(EaseType.easeInExpo, x * 2f) / 2f : 0.5f + Ease(EaseType.easeOutExpo, x * 2f - 1f) / 2f;
            case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - x * x);
            case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (x - 1f) * (x - 1f));
            case EaseType.easeInOutCirc: return x < 0.5f ? Ease(EaseType.easeInCirc, x * 2f) / 2f : 0.5f + Ease(EaseType.easeOutCirc, x * 2f - 1f) / 2f;
            case EaseType.easeInBack: return x * x * ((s + 1f) * x - s);
            case EaseType.easeOutBack: { float y = x - 1f; return y * y * ((s + 1f) * y + s) + 1f; }
            case EaseType.easeInOutBack: return x < 0.5f ? Ease(EaseType.easeInBack, x * 2f) / 2f : 0.5f + Ease(EaseType.easeOutBack, x * 2f - 1f) / 2f;
            case EaseType.easeOutBounce: return Bounce(x);
            case EaseType.easeInBounce: return 1f - Bounce(1f - x);
            case EaseType.easeInOutBounce: return x < 0.5f ? (1f - Bounce(1f - 2f * x)) / 2f : (1f + Bounce(2f * x - 1f)) / 2f;
            // In this stub, spring and punch share the elastic-out curve, while iTween gives each
            // its own easing function.
            case EaseType.easeOutElastic: case EaseType.spring: case EaseType.punch:
                return x <= 0f ? 0f : x >= 1f ? 1f : Mathf.Pow(2f, -10f * x) * Mathf.Sin((x * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
            case EaseType.easeInElastic: return 1f - Ease(EaseType.easeOutElastic, 1f - x);
            case EaseType.easeInOutElastic: return x < 0.5f ? Ease(EaseType.easeInElastic, x * 2f) / 2f : 0.5f + Ease(EaseType.easeOutElastic, x * 2f - 1f) / 2f;
        }
        return x;
    }

    static float In(float x, int n) => Mathf.Pow(x, n);
    static float Out(float x, int n) => 1f - Mathf.Pow(1f - x, n);
    static float InOut(float x, int n) => x < 0.5f ? Mathf.Pow(2f * x, n) / 2f : 1f - Mathf.Pow(2f - 2f * x, n) / 2f;

    static float Bounce(float x)
    {
        const float n = 7.5625f, d = 2.75f;
        if (x < 1f / d) return n * x * x;
        if (x < 2f / d) { x -= 1.5f / d; return n * x * x + 0.75f; }
        if (x < 2.5f / d) { x -= 2.25f / d; return n * x * x + 0.9375f; }
        x -= 2.625f / d; return n * x * x + 0.984375f;
    }
}
