/*
 * Relays this component's enable and disable callbacks to two inspector-configured UnityEvents, so
 * other objects can react through the inspector. The null checks skip an event field that was
 * never created.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnableDisableEvents : MonoBehaviour
{

    public UnityEvent OnEnableEvent;
    public UnityEvent OnDisableEvent;

    private void OnEnable()
    {

        if (OnEnableEvent != null)
        {
            OnEnableEvent.Invoke();
        }
    }

    private void OnDisable()
    {
        if (OnDisableEvent != null)
        {
            OnDisableEvent.Invoke();
        }
    }
}
