/*
 * Invokes OnPress once, on the frame m_key goes down; holding the key does not repeat it.
 */
using UnityEngine;
using UnityEngine.Events;

public class KeyPressEvent : MonoBehaviour
{
    [SerializeField] private UnityEvent OnPress;
    [SerializeField] private KeyCode m_key;

    private void Update()
    {
        if (Input.GetKeyDown(m_key))
            OnPress?.Invoke();
    }

}
