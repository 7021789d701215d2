/*
 * Forwards pointer enter and exit events, delivered by the EventSystem, to two UnityEvents set in
 * the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UIHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private UnityEvent m_onHover;
    [SerializeField] private UnityEvent m_onExit;

    public void OnPointerEnter(PointerEventData eventData)
    {
        m_onHover?.Invoke();
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        m_onExit?.Invoke();
    }
}
