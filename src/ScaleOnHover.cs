/*
 * Tweens the object up to m_scaleTo times unit scale while the pointer is over it and back to unit
 * scale when it leaves; SetFocus can also be called directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScaleOnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private float m_scaleTo = 1.25f;
    [SerializeField] private float m_scaleTime = 0.2f;
    [SerializeField] private LeanTweenType m_tweenType = LeanTweenType.easeOutExpo;

    public void SetFocus(bool _isFocused)
    {
        LeanTween.scale(gameObject, _isFocused ? Vector3.one * m_scaleTo : Vector3.one, m_scaleTime).setEase(m_tweenType);

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        SetFocus(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SetFocus(false);
    }
}
