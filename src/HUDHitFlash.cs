/*
 * Flashes a CanvasGroup each time the scene's Player raises DamageTaken, restarting a coroutine
 * that fades alpha from full to zero over m_flashTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HUDHitFlash : MonoBehaviour
{
    [SerializeField] private float m_flashTime = 0.2f;
    private CanvasGroup m_canvasGroup;
    private Coroutine m_flashRoutine;


    private void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
        FindObjectOfType<Player>().DamageTaken.AddListener(RestartFlash);
    }

    private void RestartFlash()
    {
        // Stopping the running flash first keeps two fades from writing alpha at once.
        if (m_flashRoutine != null) StopCoroutine(m_flashRoutine);
        m_flashRoutine = StartCoroutine(Flash());
    }

    /// <summary>
    /// Fades alpha linearly from 1 to 0 over m_flashTime; at 0.2 s and 60 fps that is about 12
    /// frames.
    /// </summary>
    IEnumerator Flash()
    {
        float t = m_flashTime;

        while(t > 0)
        {
            m_canvasGroup.alpha = t / m_flashTime;
            t -= Time.deltaTime;


            yield return null;
        }
        // The loop's last write leaves a small positive alpha, so it is forced to zero.
        m_canvasGroup.alpha = 0f;
    }
}
