/*
 * Moves an object between where it sat at Start and m_endPosition, using the RectTransform tween
 * when one exists and the GameObject tween otherwise.
 */
using UnityEngine;

public class UIAnimMove : MonoBehaviour
{
    [SerializeField] private float m_time = 0.2f;
    [SerializeField] private LeanTweenType m_tweenType = LeanTweenType.easeOutExpo;

    [SerializeField] private Vector3 m_endPosition;

    private Vector3 m_startPosition;

    private void Start()
    {
        // Captured once in Start: anchored position for a RectTransform (what its tween moves), world
        // position otherwise. Reverse returns here.
        m_startPosition = GetComponent<RectTransform>() ? GetComponent<RectTransform>().anchoredPosition3D : transform.position;
    }

    public void Move()
    { 
        // m_endPosition is read in the space the chosen tween moves, so for a UI element it is an
        // anchored position.
        if (GetComponent<RectTransform>())
            LeanTween.move(GetComponent<RectTransform>(), m_endPosition, m_time).setEase(m_tweenType);
        else
            LeanTween.move(gameObject, m_endPosition, m_time).setEase(m_tweenType);

    }

    public void Reverse()
    {
        // Before Start has run, the start position is still zero.
        if (GetComponent<RectTransform>())
            LeanTween.move(GetComponent<RectTransform>(), m_startPosition, m_time).setEase(m_tweenType);
        else
            LeanTween.move(gameObject, m_startPosition, m_time).setEase(m_tweenType);
    }
}
