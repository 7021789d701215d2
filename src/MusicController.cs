/*
 * Crossfades between round, boss and shop music when the survival manager reports a new round
 * type, and scales normal-round music with the number of enemies. EnemyCheck recomputes a target
 * volume once a second, and Update eases the normal music toward that target only during normal
 * rounds. RoundChanged fades the outgoing track to silence over one second and fades boss or shop
 * music in over two.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class MusicController : MonoBehaviour
{
    [SerializeField] private float m_transitionTime;

    [SerializeField] private AudioSource m_roundMusic;
    [SerializeField] private AudioSource m_bossMusic;
    [SerializeField] private AudioSource m_shopMusic;

    private RoundType m_currentRoundType;

    [Header("Adaptive Volume")]
    [SerializeField] private int m_maxEnemies = 10;
    [SerializeField] private float m_maxVolume = 0.6f;
    [SerializeField] private float m_lerpSpeed = 0.1f;
    private float m_roundCurrentVolume = 0.1f, m_roundTargetVolume = 0.1f;


    private void Awake()
    {
        StartCoroutine(EnemyCheck());

        FindObjectOfType<SurvivalGameManager>().RoundChanged.AddListener(RoundChanged);
    }

    private void RoundChanged(int _round, RoundType _roundType)
    {
        // Consecutive rounds of the same type leave the current track playing untouched.
        if (_roundType == m_currentRoundType)
            return;

        switch (m_currentRoundType)
        {
            case RoundType.NORMAL:
                StartCoroutine(FadeMusic(m_roundMusic, 0f, 1f));
                break;
            case RoundType.BOSS:
                StartCoroutine(FadeMusic(m_bossMusic, 0f, 1f));
                break;
            case RoundType.SHOP:
                StartCoroutine(FadeMusic(m_shopMusic, 0f, 1f));
                break;
            default:
                throw new NotImplementedException();
        }

        switch (_roundType)
        {
            case RoundType.NORMAL:

                // Normal music gets no fade-in here; the adaptive volume in Update raises it
                // instead.
                break;
            case RoundType.BOSS:
                StartCoroutine(FadeMusic(m_bossMusic, 0.7f, 2f));
                break;
            case RoundType.SHOP:
                StartCoroutine(FadeMusic(m_shopMusic, 0.5f, 2f));
                break;
            default:
                throw new NotImplementedException();
        }

        m_currentRoundType = _roundType;
    }

    private void Update()
    {
        AdaptiveNormalRoundVolume();
    }

    private void AdaptiveNormalRoundVolume()
    {
        if (m_roundCurrentVolume == m_roundTargetVolume || m_currentRoundType != RoundType.NORMAL) return;

        // Volume rises at m_lerpSpeed per second and falls at half that rate: with 0.1, going from
        // 0.1 to 0.3 takes 2 seconds and coming back down takes 4.
        float lerpSpeed = m_roundTargetVolume > m_roundCurrentVolume ? m_lerpSpeed : m_lerpSpeed / 2f;

        m_roundCurrentVolume = Mathf.MoveTowards(m_roundCurrentVolume, m_roundTargetVolume, Time.deltaTime * lerpSpeed);
        m_roundMusic.volume = m_roundCurrentVolume;
    }

    IEnumerator FadeMusic(AudioSource _audioSource, float _target, float _time)
    {
        float t = 0;
        // The fade is linear in time: going from 0.2 to 0.7 over 2 seconds gives 0.45 after one
        // second.
        float difference = _target - _audioSource.volume;
        float startVolume = _audioSource.volume;

        while (t < _time)
        {
            t += Time.deltaTime;
            _audioSource.volume = startVolume + (difference * (t / _time));

            yield return null;
        }
    }

    IEnumerator EnemyCheck()
    {
        while (true)
        {
            // InverseLerp clamps to the range 0 to 1, so with 10 max enemies and 0.6 max volume, 5
            // enemies give 0.3 and 15 enemies give 0.6.
            m_roundTargetVolume = Mathf.InverseLerp(0f, m_maxEnemies, FindObjectsOfType<Enemy>().Length) * m_maxVolume;

            yield return new WaitForSeconds(1f);
        }
    }
}
