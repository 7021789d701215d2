/*
 * Runs a round-based survival mode. Awake starts EnemyCheck, a coroutine that polls once a second
 * and, when no Enemy objects remain, calls StartNewRound to take the next RoundType from the
 * inspector sequence and spawn enemies, spawn a boss or open the shop. The shared flags m_isPaused
 * and m_shopActive halt both that polling and the m_time clock. Update toggles pause with Escape
 * and closes a shop with F.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
/// <summary>
/// Manages a round-based game mode
/// By default rounds are infinite and progressively get harder
/// Options exist in the inspector to add shops appear every x rounds
/// </summary>

public class SurvivalGameManager : MonoBehaviour
{
    public static SurvivalGameManager Instance;
    public UnityEvent<int, RoundType> RoundChanged;
    public UnityEvent<bool> GamePauseChange;
    /// <summary>
    /// Seconds of play, added in Update only while the game is neither paused nor in a shop.
    /// </summary>
    public float m_time { get; private set; }
    [SerializeField] int m_roundsBetweenShop = 5;
    [SerializeField] SO_SoundEffect m_roundChangedSFX;
    [SerializeField] GameObject m_pauseMenu;
    [SerializeField] WeaponSelectMenu m_weaponSelectMenu;
    int m_round;
    bool m_isPaused;
    bool m_shopActive;
    bool m_playerDead;
    SurvivalSpawner m_survivalSpawner;
    Shop m_shop;
    [SerializeField] List<RoundType> m_roundSequence;
    /// <summary>
    /// Counts every round started; the modulo in StartNewRound keeps the index inside the sequence.
    /// </summary>
    int m_roundSequenceIterator;
    
    /// <summary>
    /// Get the current round.
    /// Used when calculating difficulty.
    /// </summary>
    /// <returns></returns>
    public int GetCurrentRound()
    {
        return m_round;
    }

    private void Awake()
    {
        Instance = this;
        m_survivalSpawner = FindObjectOfType<SurvivalSpawner>();
        // Once set, this flag blocks Escape, so pause can no longer be toggled after death.
        FindObjectOfType<Player>().HasDied.AddListener(() => { m_playerDead = true; });
        m_shop = FindObjectOfType<Shop>();
        StartCoroutine(EnemyCheck());
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    private void Update()
    {
        m_time += (m_isPaused || m_shopActive) ? 0f : Time.deltaTime;
        if (Input.GetKeyDown(KeyCode.Escape) && !m_playerDead)
        {
            PlayPause();
            // SetupWeaponSelectMenu sets m_isPaused to true, so the toggle above unpauses and the
            // weapon menu is hidden with it.
            if (m_weaponSelectMenu.gameObject.activeSelf)
            {
                m_weaponSelectMenu.gameObject.SetActive(false);
            }
        }
        if (m_shopActive && Input.GetKeyDown(KeyCode.F))
        {
            // On round 1, F does nothing, so a shop placed first in the sequence can only be
            // closed by calling EndShop.
            if (m_round != 1)
            {
                EndShop();
            }
        }
    }

    IEnumerator EnemyCheck()
    {
        while (true)
        {
            if (!m_isPaused && !m_shopActive)
            {
                yield return new WaitForSeconds(1f);
                if (FindObjectsOfType<Enemy>().Length == 0)
                {
                    StartNewRound();
                    // The extra wait gives the spawner, which yields a frame per attempt, time to
                    // place enemies before the next count.
                    yield return new WaitForSeconds(2f);
                }
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }
        }
    }

    void StartNewRound()
    {
        // The sequence repeats: with 3 entries, iterator 4 picks entry 1. An empty list makes the
        // modulo throw.
        RoundType roundType = m_roundSequence[m_roundSequenceIterator % m_roundSequence.Count];
        m_roundSequenceIterator++;
        m_round++;
        switch (roundType)
        {
            case RoundType.NORMAL:
                StartCoroutine(m_survivalSpawner.Spawn(m_round));
                break;
            case RoundType.SHOP:
                m_shop.Show();
                // While this is set, EnemyCheck and the clock stay suspended until EndShop clears
                // it.
                m_shopActive = true;
                break;
            case RoundType.BOSS:
                m_survivalSpawner.SpawnBoss();
                break;
        }
        RoundChanged?.Invoke(m_round, roundType);
        m_roundChangedSFX.Play();
    }

    //Pause/unpause the game
    public void PlayPause()
    {
        m_isPaused = !m_isPaused;
        m_pauseMenu.SetActive(m_isPaused);
        GamePauseChange?.Invoke(m_isPaused);
        Cursor.lockState = m_isPaused ? CursorLockMode.Confined : CursorLockMode.Locked;
        Cursor.visible = m_isPaused;
    }

    public void EndShop()
    {
        m_shop.Hide();
        m_shopActive = false;
    }

    /// <summary>
    /// This method invokes a game pause why the weapon select menu is used.
    /// </summary>
    /// <param name="_item"></param>
    public void SetupWeaponSelectMenu(DroppedItem _item)
    {
        // Pauses without opening the pause menu; pressing Escape then clears the pause.
        m_isPaused = true;
        GamePauseChange?.Invoke(m_isPaused);
        m_weaponSelectMenu.gameObject.SetActive(true);
        m_weaponSelectMenu.SetupUI(_item);
    }
}
