/*
 * Abstract weapon item holding a base damage and a list of attack-effect assets. AttackEffects
 * builds a new list of each asset's Effect on every read, so effects added through
 * AddVariantEffects appear in the next attack built.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SO_WeaponBase : SO_ItemBase
{
    [SerializeField] private int m_damage;
    [field:SerializeField]
    public List<SO_AttackEffect> WeaponEffects { get; private set; } = new List<SO_AttackEffect>();

    public void SetWeaponName(string _name)
    {
        m_itemName = _name;
    }

    public virtual int GetWeaponDamage()
    {
        return m_damage;
    }

    public void SetWeaponDamage(int _newDamage)
    {
        m_damage = _newDamage;
    }

    protected List<AttackEffect> AttackEffects
    {
        get {
            List<AttackEffect> results = new List<AttackEffect>();
            foreach (var effect in WeaponEffects)
            {
                results.Add(effect.Effect);
            }
            return results; }
    }

    public void AddVariantEffects(List<SO_AttackEffect> _variantEffects)
    {
        // Duplicates are not checked, so adding the same effects twice lists them twice.
        WeaponEffects.AddRange(_variantEffects);
    }
}
