using System.Collections;
using UnityEngine;

public class TimeManager : MonoBehaviour
{
    public static TimeManager Instance;

    private bool m_isGamePaused = false;
    private float m_originalFixedDeltaTime;
    private float m_timeScaleBeforePause;
    private float m_restingTimeScale = 1f; // What a timed slowdown returns to: 1, or the game over's scale
    private Coroutine m_timeCoroutine;

    private void Awake()
    {
        m_originalFixedDeltaTime = Time.fixedDeltaTime;

        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }

        FindObjectOfType<SurvivalGameManager>().GamePauseChange.AddListener(PausePlay); // listen for pause and resume
        FindObjectOfType<Player>().HasDied.AddListener(PlayerDied); // listen for player to die
    }

    public void SetTimeScale(float newSpeed, float duration = -1)
    {
        if (m_timeCoroutine != null)
        {
            StopCoroutine(m_timeCoroutine);
        }

        if (duration > 0)
        {
            m_timeCoroutine = StartCoroutine(ModifyTime(newSpeed, duration));
        }
        else
        {
            Time.timeScale = newSpeed;
        }
    }

    private IEnumerator ModifyTime(float newSpeed, float duration)
    {
        Time.timeScale = newSpeed;
        Time.fixedDeltaTime = m_originalFixedDeltaTime * newSpeed;

        float timeLeft = duration;
        while (timeLeft > 0) // Loop while the time has not ended
        {
            timeLeft -= m_isGamePaused ? 0 : Time.unscaledDeltaTime; // Use unscaled delta time to count the timer in real-time - Do not count when game is paused
            yield return null;
        }

        Time.timeScale = m_restingTimeScale;
        Time.fixedDeltaTime = m_originalFixedDeltaTime;
        m_timeCoroutine = null;
    }

    public void PausePlay(bool _pauseGame) // Called from when the game manager starts and stops the game
    {
        m_timeScaleBeforePause = _pauseGame ? Time.timeScale : m_timeScaleBeforePause; // Save the previous time, unless we want to pause
        Time.timeScale = _pauseGame ? 0 : m_timeScaleBeforePause; // Otherwise, resume the player to their previous time scale
        m_isGamePaused = _pauseGame;
    }

    public void PlayerDied()
    {
        StartCoroutine(GameOver());
    }

    private IEnumerator GameOver()
    {
        Time.timeScale = m_restingTimeScale = 0.1f;
        yield return new WaitForSecondsRealtime(5);
        Time.timeScale = m_restingTimeScale = 0f;
    }

    private void OnDisable()
    {
        Time.timeScale = 1f;
    }
}
