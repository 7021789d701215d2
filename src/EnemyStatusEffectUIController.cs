/*
 * Shows and hides this enemy's status icons. It listens to the effect-state events of the bleed,
 * burn, freeze and poison components found under the enemy.
 */
using UnityEngine;

public class EnemyStatusEffectUIController : MonoBehaviour
{
    [SerializeField] private GameObject m_bleedUI = null;
    [SerializeField] private GameObject m_burnUI = null;
    [SerializeField] private GameObject m_frozenUI = null;
    [SerializeField] private GameObject m_poisonUI = null;

    void Start()
    {
        Enemy enemy = GetComponentInParent<Enemy>();

        enemy.GetComponentInChildren<CombatBleed>()?.m_onEffectChangeStatus.AddListener(OnBleedStateChange);
        enemy.GetComponentInChildren<CombatBurn>()?.m_onEffectChangeStatus.AddListener(OnBurnStateChange);
        enemy.GetComponentInChildren<AIFreezeModule>()?.m_onEffectChangeStatus.AddListener(OnFrozenStateChange);
        enemy.GetComponentInChildren<CombatPoison>()?.m_onEffectChangeStatus.AddListener(OnPoisonStateChange);
    }

    private void OnBleedStateChange(bool _enable)
    {
        m_bleedUI.SetActive(_enable);
    }

    private void OnBurnStateChange(bool _enable)
    {
        m_burnUI.SetActive(_enable);
    }

    private void OnFrozenStateChange(bool _enable)
    {
        m_frozenUI.SetActive(_enable);
    }

    private void OnPoisonStateChange(bool _enable)
    {
        m_poisonUI.SetActive(_enable);
    }
}
