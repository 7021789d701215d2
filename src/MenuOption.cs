/*
 * Gives a menu entry a focus effect tied to the EventSystem selection. Selecting it scales it to
 * m_scaleTo and raises OnFocus, and deselecting it scales it back to 1 and raises OnUnfocus.
 * Pointer hover selects it, so the mouse and the keyboard or gamepad share one path. The tweens
 * ignore time scale, so they also play while the game is paused.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MenuOption : MonoBehaviour, ISelectHandler, IPointerEnterHandler, IDeselectHandler
{
    [SerializeField] private UnityEvent OnFocus;
    [SerializeField] private UnityEvent OnUnfocus;

    [SerializeField] private float m_scaleTo = 1.25f;
    [SerializeField] private float m_scaleTime = 0.2f;
    [SerializeField] private LeanTweenType m_tweenType = LeanTweenType.easeOutExpo;

    void ISelectHandler.OnSelect(BaseEventData eventData)
    {
        SetFocus(true);
    }
    public void OnDeselect(BaseEventData eventData)
    {
        SetFocus(false);
    }

    public void SetFocus(bool _isFocused)
    {
        LeanTween.scale(gameObject, _isFocused ? Vector3.one * m_scaleTo : Vector3.one, m_scaleTime).setEase(m_tweenType).setIgnoreTimeScale(true);

        if (_isFocused)
            OnFocus?.Invoke();
        else
            OnUnfocus?.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        FindObjectOfType<EventSystem>().SetSelectedGameObject(gameObject);
    }
}
