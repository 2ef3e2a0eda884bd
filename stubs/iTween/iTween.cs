// Stand-in for iTween: a tween is an iTween component added to its target that moves a value (float or Vector3), a
// position or a rotation from its start to its end in its Update, eased, on scaled or unscaled time, then calls back.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInCubic,
        easeOutCubic,
        easeInQuart,
        easeOutExpo,
        easeInBack,
        easeOutBack,
        easeInOutBack
    }

    const string Value = "value", Move = "move", Rotate = "rotate";

    string _kind;
    Hashtable _args;
    Vector3 _from, _to;
    bool _isFloat, _unscaled;
    float _time, _delay, _elapsed;
    EaseType _ease = EaseType.easeOutExpo;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    // Tweens "from" to "to" (both float or both Vector3) and hands each value to "onupdate".
    public static void ValueTo(GameObject target, Hashtable args)
    {
        bool isFloat = !(args["from"] is Vector3);
        Launch(target, Value, args, ToVector(args["from"]), ToVector(args["to"]), isFloat);
    }

    // Moves the target's world position; time 0 puts it there at once.
    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        if (time <= 0f)
        {
            target.transform.position = position;
            return;
        }
        Launch(target, Move, Hash("time", time), target.transform.position, position, false);
    }

    // Turns the target to these world euler angles, each the short way round; time 0 turns it at once.
    public static void RotateTo(GameObject target, Vector3 rotation, float time)
    {
        if (time <= 0f)
        {
            target.transform.eulerAngles = rotation;
            return;
        }
        Vector3 from = target.transform.eulerAngles;
        var to = new Vector3(from.x + Turn(from.x, rotation.x), from.y + Turn(from.y, rotation.y), from.z + Turn(from.z, rotation.z));
        Launch(target, Rotate, Hash("time", time), from, to, false);
    }

    static void Launch(GameObject target, string kind, Hashtable args, Vector3 from, Vector3 to, bool isFloat)
    {
        var tween = target.AddComponent<iTween>();
        tween._kind = kind;
        tween._args = args;
        tween._from = from;
        tween._to = to;
        tween._isFloat = isFloat;
        tween._time = args["time"] != null ? Convert.ToSingle(args["time"]) : 1f;
        tween._delay = args["delay"] != null ? Convert.ToSingle(args["delay"]) : 0f;
        tween._unscaled = args["ignoretimescale"] is bool unscaled && unscaled;
        object ease = args["easetype"];
        if (ease != null)
        {
            tween._ease = ease is EaseType type ? type : (EaseType)Enum.Parse(typeof(EaseType), (string)ease);
        }
    }

    static Vector3 ToVector(object value)
    {
        return value is Vector3 v ? v : new Vector3(Convert.ToSingle(value), 0f, 0f);
    }

    static float Turn(float from, float to)
    {
        return ((to - from) % 360f + 540f) % 360f - 180f;
    }

    void Update()
    {
        _elapsed += _unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        if (_elapsed < _delay)
        {
            return;
        }
        float percentage = _time > 0f ? Mathf.Min(1f, (_elapsed - _delay) / _time) : 1f;
        float eased = percentage >= 1f ? 1f : Ease(_ease, percentage);
        Apply(Vector3.LerpUnclamped(_from, _to, eased));
        if (percentage >= 1f)
        {
            Destroy(this);
            Complete();
        }
    }

    void Apply(Vector3 now)
    {
        if (_kind == Move)
        {
            transform.position = now;
        }
        else if (_kind == Rotate)
        {
            transform.eulerAngles = now;
        }
        else if (_args["onupdate"] is Action<object> onUpdate)
        {
            onUpdate(_isFloat ? (object)now.x : now);
        }
    }

    void Complete()
    {
        object onComplete = _args["oncomplete"];
        object parameters = _args["oncompleteparams"];
        if (onComplete is Action<object> action)
        {
            action(parameters);
        }
        else if (onComplete is string method)
        {
            (_args["oncompletetarget"] as GameObject ?? gameObject).SendMessage(method, parameters);
        }
    }

    // The eased share (0..1, overshooting for the Back curves) of the way done at this share of the time.
    static float Ease(EaseType ease, float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case EaseType.easeInCubic:
                return t * t * t;
            case EaseType.easeOutCubic:
                t -= 1f;
                return t * t * t + 1f;
            case EaseType.easeInQuart:
                return t * t * t * t;
            case EaseType.easeOutExpo:
                return 1f - (float)Math.Pow(2, -10 * t);
            case EaseType.easeInBack:
                return t * t * ((s + 1f) * t - s);
            case EaseType.easeOutBack:
                t -= 1f;
                return t * t * ((s + 1f) * t + s) + 1f;
            default: // easeInOutBack
                const float s2 = s * 1.525f;
                t *= 2f;
                if (t < 1f)
                {
                    return 0.5f * (t * t * ((s2 + 1f) * t - s2));
                }
                t -= 2f;
                return 0.5f * (t * t * ((s2 + 1f) * t + s2) + 2f);
        }
    }
}
