using UnityEngine;

public class LevelStartAbilityLock : MonoBehaviour
{
    [SerializeField]
    private CharacterControllerBase m_Character;
    [SerializeField]
    private AbilityUnlockList m_List;

    // Start is called before the first frame update
    void Start()
    {
        // This runs in Start, so the list is applied before this object's first Update.
        m_Character.GetAbilityModuleManager().ApplyAbilityUnlockList(m_List);
    }
}
