/*
 * Plays sound events keyed by message strings. Start subscribes to the sprite animator's
 * AnimationEvent and fills a lookup from the serialized array, and each incoming message fires its
 * matching UnityEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PlayerSFX : MonoBehaviour
{
    [Serializable]
    protected class SFXEvent
    {
        public string m_eventMessage;
        public UnityEvent m_event;
    }

    [SerializeField]
    private SpriteAnimator m_spriteAnimator;

    [SerializeField]
    private SFXEvent[] m_animationEvents;

    private Dictionary<string, UnityEvent> m_animationEventDict = new Dictionary<string, UnityEvent>();

    // Start is called before the first frame update
    void Start()
    {
        m_spriteAnimator.AnimationEvent.AddListener(ReceiveAnimationEvent);

        foreach (var animEvent in m_animationEvents)
        {
            // A repeated message string makes Add throw; messages with no entry are ignored in
            // ReceiveAnimationEvent.
            m_animationEventDict.Add(animEvent.m_eventMessage, animEvent.m_event);
        }
    }

    private void ReceiveAnimationEvent(string _message)
    {
        if (!m_animationEventDict.ContainsKey(_message))
        {
            return;
        }

        m_animationEventDict[_message]?.Invoke();
    }
}
