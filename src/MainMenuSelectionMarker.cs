/*
 * While enabled, pulses the scale between 1 and m_scale in a ping-pong loop that ignores time
 * scale, so it runs in a paused menu. Disabling cancels all of the object's tweens.
 */
using UnityEngine;

public class MainMenuSelectionMarker : MonoBehaviour
{
    [SerializeField] private float m_scaleTime;
    [SerializeField] private float m_scale;
    [SerializeField] private LeanTweenType m_easeType;

    private void OnEnable()
    {
        LeanTween.scale(gameObject, Vector3.one * m_scale, m_scaleTime).setEase(m_easeType).setLoopPingPong().
            setFrom(Vector3.one).setIgnoreTimeScale(true);
    }

    private void OnDisable()
    {
        LeanTween.cancel(gameObject);
    }
}
