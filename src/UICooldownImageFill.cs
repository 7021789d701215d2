/*
 * Shows a cooldown as an image fill shrinking from full to empty, polling the CooldownTimer that
 * SetCooldownTimer supplies.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICooldownImageFill : MonoBehaviour
{

    [SerializeField] private Image m_imageFill;

    private CooldownTimer m_cooldownTimer;

    private void Awake()
    {
        if(!m_imageFill)
            m_imageFill = GetComponent<Image>();
    }

    private void Update()
    {
        // E.g. 30% complete leaves a fill of 0.7; once complete the fill is no longer written.
        if(!m_cooldownTimer.IsComplete)
            m_imageFill.fillAmount = 1f - m_cooldownTimer.PercentageComplete;

    }

    public void SetCooldownTimer(CooldownTimer _cooldownTimer)
    {
        m_cooldownTimer = _cooldownTimer;
    }
}
