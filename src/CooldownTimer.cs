/*
 * A serializable cooldown that compares Time.time with the moment of last use. SetLastUse starts a
 * cooldown, and the properties report whether it has elapsed and how far along it is.
 */
using UnityEngine;

[System.Serializable]
public class CooldownTimer
{
    [SerializeField] private float m_CooldownInSeconds;
    private float m_LastUsed;

    public CooldownTimer()
    {
        // Negative infinity makes IsComplete true before the first SetLastUse.
        m_LastUsed = float.NegativeInfinity;
    }

    public CooldownTimer(float _cooldown)
    {
        m_CooldownInSeconds = _cooldown;
        m_LastUsed = float.NegativeInfinity;
    }

    public bool IsComplete { get { return Time.time - m_LastUsed > m_CooldownInSeconds; } }
    public float CooldownInSeconds { get { return m_CooldownInSeconds; } }
    public float RemainingTime { get { return m_CooldownInSeconds - (Time.time - m_LastUsed); } }
    /// <summary>
    /// Example: a 2 s cooldown used at time 10 gives, at time 11, RemainingTime 1 and 0.5 complete.
    /// </summary>
    public float PercentageComplete { get { return 1 - (RemainingTime / m_CooldownInSeconds); } }

    public void SetCooldown(float cooldown)
    {
        m_CooldownInSeconds = cooldown;
    }

    public void SetLastUse()
    {
        m_LastUsed = Time.time;
    }
}
