// Plain stand-in for the LeanTween tweening library: a small working replacement with the calls the game makes.
// Tweens run once per engine frame (after LateUpdate) on scaled time, or unscaled time when told to ignore the time scale.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only five ease types exist here, while the library's LeanTweenType has many more, such as
/// easeInQuad and easeInOutSine.
/// </summary>
public enum LeanTweenType { linear, easeOutQuad, easeOutExpo, easeOutElastic, easeShake }

/// <summary>
/// Only six setters exist here, while the library's LTDescr also offers setDelay, setLoopCount and
/// many others.
/// </summary>
public class LTDescr
{
    internal GameObject m_target;
    internal Func<Vector3> m_get;
    internal Action<Vector3> m_set;
    internal Vector3 m_from, m_to;
    internal bool m_hasFrom, m_started, m_isAngle, m_pingPong, m_ignoreTimeScale, m_done;
    internal float m_time, m_passed;
    internal int m_direction = 1;
    internal LeanTweenType m_ease;
    internal Action m_onComplete;
    internal Action<float> m_onUpdate;

    public LTDescr setEase(LeanTweenType _ease) { m_ease = _ease; return this; }
    public LTDescr setOnComplete(Action _onComplete) { m_onComplete = _onComplete; return this; }
    public LTDescr setOnUpdate(Action<float> _onUpdate) { m_onUpdate = _onUpdate; return this; }
    public LTDescr setLoopPingPong() { m_pingPong = true; return this; }
    public LTDescr setFrom(Vector3 _from) { m_from = _from; m_hasFrom = true; return this; }
    public LTDescr setIgnoreTimeScale(bool _ignore) { m_ignoreTimeScale = _ignore; return this; }

    internal void Step(float _dt)
    {
        if (!m_started)
        {
            m_started = true;
            if (!m_hasFrom) m_from = m_get();
            // Rotations take the short way round: 359 to 1 turns 2 degrees, not 358.
            if (m_isAngle) m_to.x = m_from.x + (((m_to.x - m_from.x) % 360f + 540f) % 360f - 180f);
        }
        m_passed += _dt;
        float ratio = m_time > 0 ? Mathf.Min(m_passed / m_time, 1f) : 1f;
        Vector3 value = m_from + (m_to - m_from) * Ease(m_direction > 0 ? ratio : 1f - ratio);
        m_set?.Invoke(value);
        m_onUpdate?.Invoke(value.x);
        if (ratio < 1f) return;
        if (m_pingPong)
        {
            m_passed = Mathf.Max(0f, m_passed - m_time);
            m_direction = -m_direction;
            return;
        }
        m_done = true;
        m_onComplete?.Invoke();
    }

    float Ease(float _t)
    {
        switch (m_ease)
        {
            case LeanTweenType.easeOutQuad: return _t * (2f - _t);
            case LeanTweenType.easeOutExpo: return _t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * _t);
            case LeanTweenType.easeOutElastic:
                return _t <= 0f || _t >= 1f ? _t : (float)(Math.Pow(2, -10 * _t) * Math.Sin((_t * 10 - 0.75) * 2 * Math.PI / 3) + 1);
            // Swings out to the target and back the other way, ending where it started.
            case LeanTweenType.easeShake: return _t >= 1f ? 0f : (float)Math.Sin(_t * 2 * Math.PI);
            default: return _t;
        }
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> s_Tweens = new List<LTDescr>();

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Hook()
    {
        EngineHooks.LateFrame += HostUpdate;
        Host.OnReset += s_Tweens.Clear;
    }

    internal static void HostUpdate()
    {
        foreach (LTDescr tween in s_Tweens.ToArray())
        {
            if (tween.m_done) continue;
            // A tween whose object was destroyed stops silently.
            if (!ReferenceEquals(tween.m_target, null) && tween.m_target == null) { tween.m_done = true; continue; }
            tween.Step(tween.m_ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
        }
        s_Tweens.RemoveAll(t => t.m_done);
    }

    internal static LTDescr Add(GameObject _target, float _time, Func<Vector3> _get, Action<Vector3> _set, Vector3 _to)
    {
        var tween = new LTDescr { m_target = _target, m_time = _time, m_get = _get, m_set = _set, m_to = _to };
        s_Tweens.Add(tween);
        return tween;
    }

    static LTDescr Axis(GameObject _target, float _time, float _to, Func<float> _get, Action<float> _set)
    {
        return Add(_target, _time, () => new Vector3(_get(), 0, 0), v => _set(v.x), new Vector3(_to, 0, 0));
    }

    public static LTDescr value(float _from, float _to, float _time)
    {
        return Add(null, _time, null, null, new Vector3(_to, 0, 0)).setFrom(new Vector3(_from, 0, 0));
    }

    public static LTDescr value(GameObject _gameObject, Action<float> _callOnUpdate, float _from, float _to, float _time)
    {
        return Add(_gameObject, _time, null, null, new Vector3(_to, 0, 0)).setFrom(new Vector3(_from, 0, 0)).setOnUpdate(_callOnUpdate);
    }

    public static LTDescr scale(GameObject _gameObject, Vector3 _to, float _time)
    {
        Transform t = _gameObject.transform;
        return Add(_gameObject, _time, () => t.localScale, v => t.localScale = v, _to);
    }

    public static LTDescr scaleX(GameObject _gameObject, float _to, float _time)
    {
        Transform t = _gameObject.transform;
        return Axis(_gameObject, _time, _to, () => t.localScale.x, x => t.localScale = new Vector3(x, t.localScale.y, t.localScale.z));
    }

    public static LTDescr scaleY(GameObject _gameObject, float _to, float _time)
    {
        Transform t = _gameObject.transform;
        return Axis(_gameObject, _time, _to, () => t.localScale.y, y => t.localScale = new Vector3(t.localScale.x, y, t.localScale.z));
    }

    public static LTDescr move(GameObject _gameObject, Vector3 _to, float _time)
    {
        Transform t = _gameObject.transform;
        return Add(_gameObject, _time, () => t.position, v => t.position = v, _to);
    }

    // UI elements move their anchored position.
    public static LTDescr move(RectTransform _rectTransform, Vector3 _to, float _time)
    {
        return Add(_rectTransform.gameObject, _time, () => _rectTransform.anchoredPosition3D, v => _rectTransform.anchoredPosition3D = v, _to);
    }

    public static LTDescr moveY(GameObject _gameObject, float _to, float _time)
    {
        Transform t = _gameObject.transform;
        return Axis(_gameObject, _time, _to, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z));
    }

    public static LTDescr rotateZ(GameObject _gameObject, float _to, float _time)
    {
        Transform t = _gameObject.transform;
        LTDescr tween = Axis(_gameObject, _time, _to, () => t.localEulerAngles.z,
            z => t.localEulerAngles = new Vector3(t.localEulerAngles.x, t.localEulerAngles.y, z));
        tween.m_isAngle = true;
        return tween;
    }

    public static LTDescr alphaCanvas(CanvasGroup _canvasGroup, float _to, float _time)
    {
        return Axis(_canvasGroup.gameObject, _time, _to, () => _canvasGroup.alpha, a => _canvasGroup.alpha = a);
    }

    // Stops the object's tweens where they are, without their onComplete.
    public static void cancel(GameObject _gameObject)
    {
        foreach (LTDescr tween in s_Tweens)
            if (ReferenceEquals(tween.m_target, _gameObject)) tween.m_done = true;
    }

    public static LTDescr LeanSize(this RectTransform _rectTransform, Vector2 _to, float _time)
    {
        return Add(_rectTransform.gameObject, _time, () => _rectTransform.sizeDelta, v => _rectTransform.sizeDelta = v, _to);
    }

    public static void LeanSetLocalPosX(this Transform _transform, float _x)
    {
        _transform.localPosition = new Vector3(_x, _transform.localPosition.y, _transform.localPosition.z);
    }
}
