/*
 * Pauses all audio through the listener while the menu is enabled. The ambience source ignores the
 * listener pause, so it keeps playing.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    [SerializeField] private AudioSource m_ambience;

    private void Awake()
    {
        m_ambience.ignoreListenerPause = true;
    }
    private void OnEnable()
    {
        AudioListener.pause = true;
    }

    private void OnDisable()
    {
        AudioListener.pause = false;
    }
}
