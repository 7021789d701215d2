/*
 * When a collider carrying an AbilityModuleManager enters this trigger, it gets the configured
 * unlock list; the trigger can then deactivate itself so it fires only once.
 */
using UnityEngine;

public class AbilityUnlockTrigger : MonoBehaviour
{
    [SerializeField]
    private AbilityUnlockList m_List;
    [SerializeField]
    private bool m_DisableAfterTriggering = false;

    void OnTriggerEnter(Collider a_Collider) {
        AbilityModuleManager abilityModuleManager = a_Collider.GetComponent<AbilityModuleManager>();
        if (abilityModuleManager)
        {
            abilityModuleManager.ApplyAbilityUnlockList(m_List);
            if (m_DisableAfterTriggering)
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
