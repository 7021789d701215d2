/*
 * Maps string messages to UnityEvents set in the inspector. Awake copies the serialized array into
 * a dictionary, and HandleAnimationEvents later looks up a message and fires its event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AnimationEventReceiver : MonoBehaviour
{
    [Serializable]
    protected class ModuleEvent
    {
        public string m_eventMessage;
        public UnityEvent m_event;
    }

    [SerializeField]
    private ModuleEvent[] m_animationEvents;

    private Dictionary<string, UnityEvent> m_animationEventDict = new Dictionary<string, UnityEvent>();

    private void Awake()
    {
        foreach (var animEvent in m_animationEvents)
        {
            // Add throws on a repeated message string, so each entry needs a distinct
            // m_eventMessage.
            m_animationEventDict.Add(animEvent.m_eventMessage, animEvent.m_event);
        }
    }

    public void HandleAnimationEvents(string _message)
    {
        if(!m_animationEventDict.ContainsKey(_message))
        {
            return;
        }

        m_animationEventDict[_message]?.Invoke();
    }

    public void DestroyObject()
    {
        Destroy(gameObject);
    }
}
