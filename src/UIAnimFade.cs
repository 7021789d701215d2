/*
 * Tweens this object's CanvasGroup alpha: Fade goes to any target alpha and FadeOut to zero, each
 * with its own duration and easing.
 */
using UnityEngine;

public class UIAnimFade : MonoBehaviour
{
    [SerializeField] private float m_scaleTime = 0.2f;
    [SerializeField] private LeanTweenType m_tweenType = LeanTweenType.easeOutExpo;
    [SerializeField] private float m_fadeOutTime = 0.2f;
    [SerializeField] private LeanTweenType m_fadeOutTweenType = LeanTweenType.easeOutExpo;

    public void Fade(float _alpha)
    {
        LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), _alpha, m_scaleTime).setEase(m_tweenType);

    }

    public void FadeOut()
    {
        LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), 0, m_fadeOutTime).setEase(m_fadeOutTweenType);
    }
}
