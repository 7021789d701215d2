/*
 * Holds one weapon effect kind with a float and a Vector3 parameter; the property backing fields
 * are serialized, so the inspector can set them while outside code cannot.
 */
using UnityEngine;

[System.Serializable]
public class AttackEffect
{
    [field: SerializeField] public WeaponEffects BaseEffect { get; private set; }
    [field: SerializeField] public float FloatValue { get; private set; }
    [field: SerializeField] public Vector3 Vec3Value { get; private set; }
        
    public AttackEffect(WeaponEffects _baseEffect, float _floatValue, Vector3 _vec3Value = new Vector3())
    {
        BaseEffect = _baseEffect;
        FloatValue = _floatValue;
        Vec3Value = _vec3Value;
    }
}
