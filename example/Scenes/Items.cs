// The survival scene's ScriptableObject assets as the asset files hold them: attack effects, weapons of each kind
// (with the weapon module prefab each one equips), thrown items, the potion and the ability unlocks.
using System;
using UnityEngine;
using Make = Build;

public partial class SurvivalScene
{
    /// <summary>
    /// BuildItems fills every field here; the weapons below reference these effect assets, so the
    /// effects are made first.
    /// </summary>
    public SO_AttackEffect Bleed, Burn, Cold, Electrocute, Lifesteal, Poison, Slow, Stun, Freeze;
    public SO_SwordDefault Sword, LegendarySword;
    public SO_DaggerDefault Dagger;
    public SO_BowDefault Bow;
    public SO_BowMultiShot MultishotBow;
    public SO_FireBlastDefault FireBlast;
    public SO_MagicBlastDefault MagicBlast;
    public SO_CrystalRaiseDefault CrystalRaise;
    public SO_ThrownDamageBase ThrowingKnife;
    public SO_ThrownExplosionBase Bomb;
    public SO_HealthPotion Potion;
    public SO_AbilityUnlock SlideUnlock, DoubleJumpUnlock, GroundPoundUnlock, SwingUnlock;

    /// <summary>
    /// The order matters: effects come before the weapons that list them, and the arrow prefab
    /// comes before the bows that use it.
    /// </summary>
    void BuildItems()
    {
        Bleed = Effect("Bleed", WeaponEffects.BLEED, 3);
        Burn = Effect("Burn", WeaponEffects.BURN, 3);
        Cold = Effect("Cold", WeaponEffects.COLD, 2);
        Electrocute = Effect("Electrocute", WeaponEffects.ELECTROCUTE, 50);
        Lifesteal = Effect("Lifesteal", WeaponEffects.LIFESTEAL, 20);
        Poison = Effect("Poison", WeaponEffects.POISON, 3);
        Slow = Effect("Slow", WeaponEffects.SLOW, 2);
        Stun = Effect("Stun", WeaponEffects.STUN, 0.5f);
        Freeze = Effect("Freeze", WeaponEffects.FREEZE, 1);

        LayerMask enemy = Make.Mask("Enemy");
        // The one sword module prefab is shared by Sword and Frost Edge.
        AbilitySlot sword = Module<SwordModule>("Sword", "m_AttackSphereRadius", 1.2f, "m_LayerMask", enemy,
            "m_swordSFX", Make.Sound("Sword"), "m_swordOverheadSFX", Make.Sound("Sword Overhead"));
        // A mana cost of 0 gives damage type 0; Bleed is this weapon's only effect.
        Sword = Weapon<SO_SwordDefault>("Sword", ItemRarity.COMMON, 10, sword, 0, new[] { Bleed },
            "m_speedMultiplier", 1f, "m_effectColor", new Color(1f, 0.3f, 0.2f));
        LegendarySword = Weapon<SO_SwordDefault>("Frost Edge", ItemRarity.LEGENDARY, 25, sword, 0, new[] { Cold, Stun },
            "m_speedMultiplier", 1.25f, "m_effectColor", new Color(0.5f, 0.8f, 1f));
        Dagger = Weapon<SO_DaggerDefault>("Daggers", ItemRarity.RARE, 6, Module<DaggerModule>("Dagger", "m_AttackSphereRadius", 1f,
            "m_LayerMask", enemy, "m_soundEffect", Make.Sound("Dagger")), 0, new[] { Poison, Lifesteal },
            "m_speedMultiplier", 1.5f, "m_effectColor", new Color(0.4f, 1f, 0.3f));

        GameObject arrow = Make.PrefabRoot("Arrow");
        arrow.layer = Make.Layer("Projectile");
        arrow.AddComponent<Rigidbody>().useGravity = false;
        Trigger(arrow, new Vector3(0.1f, 0.3f, 0.1f));
        arrow.AddComponent<SpriteRenderer>().sprite = Make.Sprite("Arrow");
        Make.Add<Arrow>(arrow, "m_speed", 30f, "m_gravity", 3f, "m_layerMask", enemy, "m_levelColliderMask", Make.Mask("Level"));
        Make.Prefab(arrow);
        // The bow module prefab is shared by Bow and Triple Bow, which differ in speed multiplier
        // and effects.
        AbilitySlot bow = Module<BowModule>("Bow", "m_bowDrawSFX", Make.Sound("Bow Draw"), "m_bowReleaseSFX", Make.Sound("Bow Release"));
        // An empty effect array rather than null: the plain bow carries no effects.
        Bow = Weapon<SO_BowDefault>("Bow", ItemRarity.COMMON, 12, bow, 0, new SO_AttackEffect[0],
            "m_attackSpeedMultiplier", 1f, "m_arrowPrefab", arrow);
        MultishotBow = Weapon<SO_BowMultiShot>("Triple Bow", ItemRarity.RARE, 10, bow, 0, new[] { Slow },
            "m_attackSpeedMultiplier", 1.2f, "m_arrowPrefab", arrow);

        // Mana cost 20 is above 0, so Weapon sets damage type 1.
        FireBlast = Weapon<SO_FireBlastDefault>("Fire Blast", ItemRarity.COMMON, 20, Module<FireBlastModule>("FireBlast",
            "m_LayerMask", enemy, "m_attackSFX", Make.Sound("Fire Blast")), 20, new[] { Burn }, "m_speedMultiplier", 1f);

        GameObject shard = Make.PrefabRoot("Magic Shard");
        shard.layer = Make.Layer("Projectile");
        Trigger(shard, new Vector3(0.4f, 0.4f, 0.4f));
        shard.AddComponent<SpriteRenderer>().sprite = Make.Sprite("Shard");
        shard.AddComponent<HomingMissile>();
        // The magic blast builds its own shard prefab and uses 30 mana.
        MagicBlast = Weapon<SO_MagicBlastDefault>("Magic Blast", ItemRarity.RARE, 8, Module<MagicBlastModule>("MagicBlast"), 30,
            new[] { Electrocute }, "m_expandTime", 1f, "m_numOfShards", 6, "m_shardRadius", 2f, "m_shardPrefab", Make.Prefab(shard),
            "m_startHomingSFX", Make.Sound("Homing"), "m_buildUpSFX", Make.Sound("Build Up"));

        // Crystal Raise is epic, costs 15 mana and applies Freeze.
        CrystalRaise = Weapon<SO_CrystalRaiseDefault>("Crystal Raise", ItemRarity.EPIC, 30, Module<CrystalRaiseModule>("CrystalRaise",
            "m_Attack1Length", 0.8f, "m_LayerMask", enemy, "m_StartSpeed", 4f, "m_Friction", 20f), 15, new[] { Freeze },
            "m_particlePrefab", Fx("Crystal Raise FX"), "m_AttackEffectPosOffset", new Vector3(2f, -1f, 0f),
            "m_AttackSpherePosOffset", new Vector3(2f, 0f, 0f), "m_AttackSphereRadius", 1.5f, "m_damageDelay", 0.3f,
            "m_attackSFX", Make.Sound("Crystal Raise"));

        // Thrown items trigger on enemies and on the level.
        LayerMask hits = Make.Mask("Enemy", "Level");
        // The knife is thrown at 18 along x and 4 along y, and is destroyed when it hits an enemy.
        ThrowingKnife = Item<SO_ThrownDamageBase>("Throwing Knife", ItemRarity.COMMON, 15, "m_cooldown", 2f, "m_gravity", -20f,
            "m_rotationSpeed", 10f, "m_startVelocity", new Vector3(18f, 4f, 0f), "m_triggerLayerMask", hits,
            "m_throwAnimation", SO_ThrownWeaponBase.ThrowAnimation.LOW, "m_trailPrefab", Fx("Knife Trail"),
            "m_thrownSprite", Make.Sprite("Knife"), "m_destroyOnEnemyHit", true, "m_destroyPS", Fx("Knife Break"));
        // The bomb triggers on enemies or the level but damages only enemies within radius 3.
        Bomb = Item<SO_ThrownExplosionBase>("Bomb", ItemRarity.RARE, 40, "m_cooldown", 4f, "m_gravity", -25f, "m_rotationSpeed", 5f,
            "m_startVelocity", new Vector3(10f, 10f, 0f), "m_triggerLayerMask", hits,
            "m_throwAnimation", SO_ThrownWeaponBase.ThrowAnimation.OVERHEAD, "m_trailPrefab", Fx("Bomb Trail"),
            "m_thrownSprite", Make.Sprite("Bomb"), "m_explosionRadius", 3f, "m_damageLayerMask", enemy,
            "m_explosionPrefab", Fx("Explosion"), "m_explosionSound", Make.Sound("Explosion"));
        Potion = Item<SO_HealthPotion>("Health Potion", ItemRarity.COMMON);

        // The item name and the module it unlocks can differ: "Slide" unlocks "Roll".
        SlideUnlock = Unlock("Slide", "Roll");
        DoubleJumpUnlock = Unlock("Double Jump", "DoubleJump");
        GroundPoundUnlock = Unlock("Ground Pound", "GroundPound");
        SwingUnlock = Unlock("Swing", "Swing");
    }

    static SO_AttackEffect Effect(string _name, WeaponEffects _effect, float _value)
    {
        // The value is stored in the AttackEffect; the description is the name followed by "
        // ({float})".
        return Make.Asset<SO_AttackEffect>(_name, "Name", _name, "Description", _name + " ({float})", "Effect", new AttackEffect(_effect, _value));
    }

    static T Item<T>(string _name, ItemRarity _rarity, int _damage = 0, params object[] _fields) where T : SO_ItemBase
    {
        // Each item gets the same costs, 40 gold and 5 souls, and a description built from its
        // name: "Throwing Knife" becomes "A throwing knife.".
        T item = Make.Asset<T>(_name, "m_itemName", _name, "m_itemDescription", "A " + _name.ToLower() + ".",
            "m_itemUISprite", Make.Sprite(_name), "m_itemRarity", _rarity, "m_goldCost", 40, "m_soulsCost", 5);
        // m_damage is set only on weapon assets. _fields are applied after these defaults, so they
        // can override them.
        if (item is SO_WeaponBase) Host.Set(item, "m_damage", _damage);
        return Make.Set(item, _fields);
    }

    // _manaCost above 0 makes it a magic weapon (damage scaled by the magic multiplier).
    static T Weapon<T>(string _name, ItemRarity _rarity, int _damage, AbilitySlot _module, int _manaCost, SO_AttackEffect[] _effects,
        params object[] _fields) where T : SO_EquippedWeaponBase
    {
        // _fields are applied inside Item, before the module, mana, damage type and effects below,
        // so those four override any same-named entries.
        T weapon = Item<T>(_name, _rarity, _damage, _fields);
        // Fire Blast at 20 mana gets damage type 1, while Sword at 0 mana gets 0.
        return Make.Set(weapon, "m_baseAbilityPrefab", _module, "m_manaCost", _manaCost, "m_damageType", _manaCost > 0 ? 1 : 0,
            "WeaponEffects", _effects);
    }

    // The weapon module prefab a weapon equips under a WeaponSlot.
    static AbilitySlot Module<T>(string _name, params object[] _fields) where T : WeaponModuleBase
    {
        GameObject go = Make.PrefabRoot(_name + " Module");
        // Name, priority 2 and the Enemy attack mask are set first; _fields come after and can
        // override them.
        T module = Make.Add<T>(go, "m_ModuleName", _name, "m_Priority", 2, "m_attackLayerMask", Make.Mask("Enemy"));
        Make.Set(module, _fields);
        Make.Prefab(go);
        // The slot wraps the module component on the prefab root.
        return new AbilitySlot { m_AbilityModulePrefab = module };
    }

    static SO_AbilityUnlock Unlock(string _name, string _module)
    {
        // Each unlock item carries a one-entry list naming its module, with m_Lock false.
        return Make.Set(Item<SO_AbilityUnlock>(_name, ItemRarity.EPIC), "m_abilityUnlockList", List(false, _module));
    }

    static AbilityUnlockList List(bool _lock, params string[] _modules)
    {
        // ConvertAll makes one unlock entry per module name, all with the same lock flag.
        return new AbilityUnlockList { m_List = Array.ConvertAll(_modules, m => new AbilityUnlockList.AbilityUnlockItem { m_AbilityName = m, m_Lock = _lock }) };
    }

    // A one-shot effect prefab: plays once and removes itself.
    static GameObject Fx(string _name)
    {
        GameObject go = Make.PrefabRoot(_name);
        ParticleSystem.MainModule main = PS(go, true).main;
        // Destroy on stop, together with play on awake and no looping, makes a one-shot.
        main.stopAction = ParticleSystemStopAction.Destroy;
        return Make.Prefab(go);
    }

    // Effect prefabs play on awake; the scene's own systems wait for the scripts.
    static ParticleSystem PS(GameObject _go, bool _playOnAwake)
    {
        ParticleSystem ps = _go.AddComponent<ParticleSystem>();
        ParticleSystem.MainModule main = ps.main;
        // Looping is off for every system PS makes; only playOnAwake varies.
        main.loop = false;
        main.playOnAwake = _playOnAwake;
        main.duration = 0.5f;
        main.startLifetime = 0.5f;
        main.maxParticles = 10;
        return ps;
    }

    static Collider Trigger(GameObject _go, Vector3 _size, Vector3 _center = default)
    {
        BoxCollider box = _go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = _size;
        // The default centre is zero, so the trigger sits on the object's origin.
        box.center = _center;
        return box;
    }
}
