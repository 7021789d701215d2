/*
 * Serializable slot pairing an ability module prefab with an inspector-hidden fold-out flag.
 */
using UnityEngine;

[System.Serializable]
public class AbilitySlot
{
    public AbilityModule m_AbilityModulePrefab;

    [HideInInspector]
    public bool m_IsFoldingOut;
}
