/*
 * Base for grounded-character abilities: on init it caches the controller, collider and Player
 * from the given controller, so subclasses can use them without repeated lookups.
 */
using UnityEngine;

public class GroundedControllerAbilityModule : AbilityModule
{
    protected GroundedCharacterController m_CharacterController;
    protected ControlledCapsuleCollider m_ControlledCollider;
    protected Player m_Player;

    public override void InitModule(CharacterControllerBase a_CharacterController)
    {
        base.InitModule(a_CharacterController);
        // An `as` cast gives null when the controller or collider is of another type, and
        // GetComponent gives null when there is no Player.
        m_CharacterController = a_CharacterController as GroundedCharacterController;
        m_ControlledCollider = a_CharacterController.GetCollider() as ControlledCapsuleCollider; 
        m_Player = a_CharacterController.GetComponent<Player>();
    }
}
