/*
 * Shows the name of the active ability module on a text mesh each physics step, or "Default" when
 * none is active, and keeps the text unrotated.
 */
using UnityEngine;

public class MovementStateText : MonoBehaviour
{
    [SerializeField]
    private AbilityModuleManager m_AbilityModuleManager;

    [SerializeField]
    private TextMesh m_TextMesh;

    private void FixedUpdate()
    {
        if (m_AbilityModuleManager != null)
        {
            AbilityModule currentModule = m_AbilityModuleManager.GetCurrentModule();
            if (currentModule != null)
            {
                m_TextMesh.text = currentModule.GetName();
            }
            else
            {
                m_TextMesh.text = "Default";
            }
        }
    }

    void LateUpdate()
    {
        // Runs after Update each frame, so the text stays upright whatever rotation was applied.
        transform.rotation = Quaternion.identity;
    }
}
