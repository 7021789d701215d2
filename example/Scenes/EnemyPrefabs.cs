// The enemy prefab assets as the prefab files hold them: one shared body (controller, AI state manager, sprite,
// status effects, feedback, loot) plus each kind's AI modules; the bosses with their shields, crystals and spawns.
// Animation events the host sends to the sprite child ("SendAnimationEvent", message): "Attack" in MeleeAttack,
// RangedAttack, AoEAttack and the bosses' Attack and Getup clips (Getup's ends the downed state); "StartHitFrames"/
// "StopHitFrames" in ChargeAttack; "BeamOn" in ObjAttack; "AttackFlash" before attacks. The boss hazards' clips end
// with "DestroyObject" sent to the hazard itself.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public static class EnemyPrefabs
{
    // Grounded sword enemy: wanders, chases, swings.
    public static GameObject Melee()
    {
        // Body makes the shared enemy: grounded, 30 health, not a boss, with these three states on
        // the sprite's Animator; modules is the child that the AI modules are added to.
        GameObject root = Body("Melee Enemy", false, 30, false, out GameObject modules, "Idle", "Move", "MeleeAttack");
        // Walker adds wandering at priority 0 and aggro at 1: it notices the player within 10 and
        // closes to 1.2, inside the sword's 2 range.
        Walker(modules, 10f, 1.2f);
        // Priority 5 sits between the movement modules (0 and 1) and the stun and freeze modules
        // Body adds (100 and 101). The hit sphere of radius 1, offset 1 along x, reaches from 0 to
        // 2 in front, matching the attack range of 2.
        Module<AIMeleeAttackModuleNew>(modules, 5, "m_AttackRange", 2f, "m_AttackLength", new CooldownTimer(0.8f),
            "m_AttackCooldown", new CooldownTimer(1.5f), "m_AttackEffects", Hit(root, 10), "m_AttackSphereRadius", 1f,
            "m_AttackSpherePosOffset", new Vector3(1f, 0f, 0f), "m_AttackLayerMask", Build.Mask("Player"));
        // Each public builder here returns the asset from Build.Prefab, not the root it was
        // assembled on.
        return Build.Prefab(root);
    }

    // Grounded archer: keeps its distance and shoots arrows.
    public static GameObject Ranged()
    {
        GameObject root = Body("Ranged Enemy", false, 20, false, out GameObject modules, "Idle", "Move", "MoveBack", "RangedAttack");
        // A preferred distance of 6 lies inside the attack's 3 to 9 window, so the archer can
        // shoot from where it stops.
        Walker(modules, 12f, 6f);
        Module<AIProjectileAttackModule>(modules, 5, "m_AttackRange", 9f, "m_AttackRangeMin", 3f,
            "m_AttackLength", new CooldownTimer(1f), "m_AttackCooldown", new CooldownTimer(2.5f), "m_attackEffects", Hit(root, 8),
            "m_projectileSpawnOffset", new Vector3(0f, 0.3f, 0f), "m_projectilePrefab", EnemyArrow());
        return Build.Prefab(root);
    }

    // Flying enemy: circles the player, charges through them, hurts on touch.
    public static GameObject Flyer()
    {
        // An air body gets the shorter 1.2 capsule and an EnemyAIAir controller at move speed 30.
        GameObject root = Body("Flyer", true, 15, false, out GameObject modules, "Idle", "Move", "MoveBack", "ChargeAttack");
        Module<AIFlyerCircleAggro>(modules, 1, "m_aggroDistance", 12f);
        // Charge goes in at priority 4. Because _grounded is false, a hit does 6 damage and the
        // charge does not require ground.
        Charge(root, modules, 5f, 3f, false);
        // Touch damage 4 comes from a trigger child, with a 1-second cooldown between hits.
        TouchHitBox(root, 4);
        return Build.Prefab(root);
    }

    // Flyer that fades out while circling and shows itself to charge (Void's skulls).
    public static GameObject Ghost()
    {
        GameObject root = Body("Ghost", true, 15, false, out GameObject modules, "Idle", "Move", "ChargeAttack");
        // With line of sight not required, the circling aggro also starts through level geometry.
        AIFlyerCircleAggro circle = Module<AIFlyerCircleAggro>(modules, 1, "m_aggroDistance", 14f, "m_requireLineOfSight", false);
        AIChargeAttackModule charge = Charge(root, modules, 5f, 3f, false);
        // The lists take the module instances returned above, so GhostDissapear switches the same
        // components that live under Modules.
        Build.Add<GhostDissapear>(root, "m_visibleModules", new EnemyAIModule[] { charge }, "m_invisibleModules", new EnemyAIModule[] { circle });
        TouchHitBox(root, 4);
        return Build.Prefab(root);
    }

    // Heavy grounded enemy: charges from afar, slams around itself up close.
    public static GameObject Brute()
    {
        // The Brute gets 60 health, twice the Melee enemy's 30.
        GameObject root = Body("Brute", false, 60, false, out GameObject modules, "Idle", "Move", "ChargeAttack", "AoEAttack");
        Walker(modules, 12f, 1.5f);
        // Because _grounded is true, a charge hit does 12 damage and needs the Brute to be
        // grounded. It starts from range 8 at speed 2.5.
        Charge(root, modules, 8f, 2.5f, true);
        // At priority 6 the slam ranks above the charge (4). Its two spheres of radius 1.2, at x
        // -1.5 and +2, together cover from -2.7 to 3.2 around the body.
        Module<AIAoEAttack>(modules, 6, "m_AttackRange", 2.5f, "m_AttackEffects", Hit(root, 15), "m_AttackLength", new CooldownTimer(1.2f),
            "m_AttackCooldown", new CooldownTimer(3f), "m_AttackAreaRadius", 1.2f, "m_AttackSpherePos1Offset", new Vector3(-1.5f, 0f, 0f),
            "m_AttackSpherePos2Offset", new Vector3(2f, 0f, 0f), "m_AttackLayerMask", Build.Mask("Player"));
        // Build.Add fetches the EnemyLoot that Body already added, so these ranges (8–20 gold, 2–4
        // souls) and the weapon drop replace Body's 3–10 gold and 1–3 souls.
        Drops(root, new Vector2Int(8, 20), new Vector2Int(2, 4), (LootType.PRIMARYWEAPON, ItemRarity.COMMON));
        return Build.Prefab(root);
    }

    // Grounded caster: stands and fires a damaging beam (turned on by its clip, off when the attack ends).
    public static GameObject Caster()
    {
        GameObject root = Body("Caster", false, 25, false, out GameObject modules, "Idle", "Move", "ObjAttack");
        Walker(modules, 12f, 4f);
        // The beam is an 8-long trigger child, so it moves with the caster.
        GameObject beam = Hazard("Beam", root, new Vector3(8f, 0.6f, 1f));
        // 4 damage every 0.25 seconds comes to 16 damage per second while the player stays in the
        // beam.
        Build.Add<BeamDamage>(beam, "m_DamagePerTick", 4, "m_tickTimeInSeconds", 0.25f);
        // The beam starts inactive; only the BeamOn event below turns it on.
        beam.SetActive(false);
        UnityEvent beamOn = new UnityEvent(), beamOff = new UnityEvent();
        // Persistent listeners store the target, method name and bool argument as data, so the
        // calls live in the prefab the way inspector-set events do.
        beamOn.AddPersistentListener(beam, "SetActive", true);
        beamOff.AddPersistentListener(beam, "SetActive", false);
        // The module's event list pairs the clip message "BeamOn" with beamOn, while OnExitModule
        // gets beamOff.
        Module<AIObjAttack>(modules, 5, "m_AttackRange", 5f, "m_AttackLength", new CooldownTimer(1.5f), "m_AttackCooldown", new CooldownTimer(3f),
            "m_beamObj", beam, "OnExitModule", beamOff, "m_animationEvents", new[] { ModuleEvent("BeamOn", beamOn) });
        return Build.Prefab(root);
    }

    // Boss: hovers, shields itself and Void with crystals, goes down when they break, sends hornets later on.
    public static GameObject GaiaBoss()
    {
        // With _boss true there are no stun or freeze modules, and the air controller moves at 40
        // instead of 30.
        GameObject root = Body("Gaia", true, 400, true, out GameObject modules, "Idle", "Move", "Attack", "Downed", "Getup");
        // Crystal() and Flyer() build fresh prefabs on every GaiaBoss call. The hornets Gaia sends
        // are the ordinary Flyer prefab.
        Module<GaiaModule>(modules, 1, "m_positionOffset", new Vector3(-6f, 8f, 0f), "m_positionOffsetXMinMax", new Vector2(-15f, 15f),
            "m_shieldFX", Shield(root), "m_crystalSpawn", Crystal(), "m_hornetPrefab", Flyer(),
            "m_attackCooldown", new CooldownTimer(4f), "m_downedTimer", new CooldownTimer(5f));
        // Replaces Body's drops with 40–60 gold, 5–8 souls, a rare primary weapon and a common
        // potion.
        Drops(root, new Vector2Int(40, 60), new Vector2Int(5, 8), (LootType.PRIMARYWEAPON, ItemRarity.RARE), (LootType.POTION, ItemRarity.COMMON));
        return Build.Prefab(root);
    }

    // Boss: hovers, sends skulls, dragon strikes and beams as its health drops; shielded and downed with Gaia.
    public static GameObject VoidBoss()
    {
        GameObject root = Body("Void", true, 400, true, out GameObject modules, "Idle", "Move", "Attack", "Downed", "Getup");
        // Void's skulls are the Ghost prefab. The dragon and beam are timed hazards that remove
        // themselves when their clip ends.
        Module<VoidModule>(modules, 1, "m_positionOffset", new Vector3(6f, 10f, 0f), "m_positionOffsetXMinMax", new Vector2(-15f, 15f),
            "m_shieldFX", Shield(root), "m_skullPrefab", Ghost(), "m_dragonPrefab", DragonStrike(), "m_beamPrefab", VoidBeam(),
            "m_attackCooldown", new CooldownTimer(5f));
        Drops(root, new Vector2Int(40, 60), new Vector2Int(5, 8), (LootType.MAGICWEAPON, ItemRarity.RARE), (LootType.THROWNWEAPON, ItemRarity.COMMON));
        return Build.Prefab(root);
    }

    // One of the twin bosses sharing GaiaVoidModule's phase, shield and downed state.
    public static GameObject GaiaVoid(bool _isGaia)
    {
        // Each twin gets 300 health, against 400 for the single bosses.
        GameObject root = Body(_isGaia ? "Twin Gaia" : "Twin Void", true, 300, true, out GameObject modules, "Idle", "Move", "Attack", "Downed", "Getup");
        // The three phase spawns are Ghost, DragonStrike and Crystal. _isGaia tells the two twins
        // apart.
        Module<GaiaVoidModule>(modules, 1, "m_isGaia", _isGaia, "m_positionOffset", new Vector3(6f, 7f, 0f), "m_shieldFX", Shield(root),
            "m_phase1Spawn", Ghost(), "m_phase2Spawn", DragonStrike(), "m_phase3Spawn", Crystal(), "m_attackCooldown", new CooldownTimer(5f));
        // No item tuples are passed, so m_itemDrops becomes an empty array and only gold and souls
        // drop.
        Drops(root, new Vector2Int(30, 50), new Vector2Int(4, 6));
        return Build.Prefab(root);
    }

    // The mutant: a Boss health with hit/death effects; its clips call MutantEffects.SpawnThorns.
    public static GameObject MutantBoss()
    {
        // The mutant is built without Body: it has no AI state manager, no Modules child and no
        // Enemy component, and Boss carries its health and effects.
        GameObject root = Build.PrefabRoot("Mutant");
        root.layer = Build.Layer("Enemy");
        root.AddComponent<BoxCollider>().size = new Vector3(3f, 4f, 1f);
        SpriteRenderer renderer = Renderer(root, "Mutant");
        // The Animator sits on the root rather than on a Sprite child, so its clips' events reach
        // the MutantEffects component on the same object.
        States(root.AddComponent<Animator>(), "Idle", "MutantAttack", "MutantDying");
        GameObject soul = Build.Object("Soul", root, new Vector3(0f, 1f, 0f));
        Renderer(soul, "Soul");
        // The soul child starts hidden.
        soul.SetActive(false);
        Build.Add<Boss>(root, "m_MaxHealth", 300, "m_Health", 300, "m_bloodHitParticle", Fx("Blood Hit", true),
            "m_explosionHitParticle", Fx("Hit Explosion", true), "m_bloodDieParticle", Fx("Blood Die", true),
            "m_explosionDieParticle", Fx("Die Explosion", true), "m_soul", soul, "m_spriteRenderer", renderer);
        // The thorns offset is 4 along x and -1.5 along y from the mutant.
        Build.Add<MutantEffects>(root, "m_thornsOffset", new Vector3(4f, -1.5f, 0f), "m_thornsPrefab", Thorns());
        return Build.Prefab(root);
    }

    // ---- the shared body ----

    // Bosses take no stun or freeze.
    static GameObject Body(string _name, bool _air, int _health, bool _boss, out GameObject _modules, params string[] _states)
    {
        GameObject root = Build.PrefabRoot(_name);
        root.layer = Build.Layer("Enemy");
        CapsuleCollider capsule = root.AddComponent<CapsuleCollider>();
        // Flyers get a 1.2-high capsule and walkers a 2-high one.
        capsule.height = _air ? 1.2f : 2f;
        // This one ControlledCapsuleCollider is handed to both the Enemy and the controller below,
        // so both act on the same body.
        ControlledCapsuleCollider body = root.AddComponent<ControlledCapsuleCollider>();

        GameObject sprite = Build.Object("Sprite", root);
        SpriteRenderer renderer = Renderer(sprite, _name);
        States(sprite.AddComponent<Animator>(), _states);
        EnemyAISpriteAnimator animator = sprite.AddComponent<EnemyAISpriteAnimator>();
        sprite.AddComponent<AttackFlash>();

        _modules = Build.Object("Modules", root);
        // The state manager is given the Modules transform, under which every AI module is added.
        EnemyAIStateManager states = Build.Add<EnemyAIStateManager>(root, "m_ModuleObject", _modules.transform);
        // Max and current health both start at _health.
        Build.Add<Enemy>(root, "m_controlledCollider", body, "m_enemyAIAnimator", animator, "m_bloodColour", Blood(),
            "m_spriteRenderer", renderer, "m_MaxHealth", _health, "m_Health", _health);
        EnemyAIControllerBase controller;
        if (_air)
        {
            controller = Build.Add<EnemyAIAir>(root, "m_moveSpeed", _boss ? 40f : 30f, "m_DragConstant", 0.5f, "m_StoppingPower", 30f);
        }
        else
        {
            // Host.CallReset runs before the three forces are set, so whatever Reset assigns is in
            // place first and then overwritten; running it afterwards could replace them.
            controller = root.AddComponent<EnemyAIGrounded>();
            Host.CallReset(controller);
            Build.Set(controller, "m_WalkForce", 30f, "m_WalkForceApplyLimit", 3f, "m_FrictionConstant", 60f);
        }
        // These two references are set for both controller kinds.
        Build.Set(controller, "m_ControlledCollider", body, "m_EnemyStateManager", states);
        // Default drops: 3–10 gold and 1–3 souls with no items. Brute, Gaia, Void and the twins
        // replace them with their own call.
        Drops(root, new Vector2Int(3, 10), new Vector2Int(1, 3));

        // The target finder shares priority 0 with the wander module.
        Module<AITargetFinderModule>(_modules, 0);
        if (!_boss)
        {
            GameObject stun = Build.Object("Stun PS", root, new Vector3(0f, 1.2f, 0f));
            // MainModule is a handle that writes through to the particle system, so changing the
            // local copy changes the system.
            ParticleSystem.MainModule stunMain = stun.AddComponent<ParticleSystem>().main;
            stunMain.playOnAwake = false;
            // Stun at 100 and freeze at 101 are the highest priorities any builder here gives.
            Module<AIStunModule>(_modules, 100, "m_stunPS", stun);
            AIFreezeModule freeze = Module<AIFreezeModule>(_modules, 101);
            // SetStruct fills one serialized struct on the freeze module per call. The three calls
            // set its inner outline, colour ramp and greyscale.
            SetStruct(freeze, "m_innerOutline", "InnerOutlineColor", new Color(0.45f, 0.8f, 1f), "InnerOutlineThickness", 1f,
                "InnerOutlineAlpha", 0.7f, "InnerOutlineGlow", 4f, "OnlyRenderInnerOutline", 0f);
            SetStruct(freeze, "m_colorRamp", "ColorRampTexture", new Texture(), "RampLuminosity", 0.2f, "RampAffectsEverything", 1f, "RampBlend", 0.3f);
            SetStruct(freeze, "m_greyScale", "GreyscaleLuminosity", 0.1f, "GreyscaleTintColor", new Color(0.6f, 0.85f, 1f), "GreyscaleAffectsEverything", 1f, "GreyscaleBlend", 0.4f);
        }

        GameObject fx = Build.Object("Effects", root);
        // The Effects child holds one component per status effect, plus hit, death, decal and
        // sound feedback.
        Build.Add<CombatBleed>(fx, "m_bleedPSPrefab", Fx("Bleed PS", false));
        Build.Add<CombatBurn>(fx, "m_burnPSPrefab", Fx("Burn PS", false));
        fx.AddComponent<CombatCold>();
        Build.Add<CombatElectrocute>(fx, "m_electrocutePSPrefab", Fx("Electrocute PS", false), "m_electrocuteSFX", Build.Sound("Electrocute"));
        Build.Add<CombatLifesteal>(fx, "m_lifestealPSPrefab", Fx("Lifesteal PS", false));
        Build.Add<CombatPoison>(fx, "m_poisonPSPrefab", Fx("Poison PS", false), "m_poisonExplosionPSPrefab", Fx("Poison Explosion", true));
        fx.AddComponent<CombatSlow>();
        fx.AddComponent<HitFlash>();
        Build.Add<HitParticles>(fx, "m_bloodHitParticle", Fx("Blood Hit", true), "m_explosionHitParticle", Fx("Hit Explosion", true));
        Build.Add<DeathParticles>(fx, "m_bloodDieParticle", Fx("Blood Die", true), "m_explosionDieParticle", Fx("Die Explosion", true));
        GameObject decal = Build.PrefabRoot("Blood Decal");
        Renderer(decal, "Blood Decal");
        // The decal is made into its own prefab before DeathBloodSplat references it.
        Build.Add<DeathBloodSplat>(fx, "m_bloodDieDecal", Build.Prefab(decal));
        Build.Add<EnemySFX>(fx, "m_hitSFX", Build.Sound("Enemy Hit"), "m_dieSFX", Build.Sound("Enemy Die"));

        // The status icons sit 1.6 above the enemy's origin.
        GameObject ui = Build.Object("Status UI", root, new Vector3(0f, 1.6f, 0f));
        Build.Add<EnemyStatusEffectUIController>(ui, "m_bleedUI", Icon(ui, "Bleed"), "m_burnUI", Icon(ui, "Burn"),
            "m_frozenUI", Icon(ui, "Frozen"), "m_poisonUI", Icon(ui, "Poison"));
        return root;
    }

    static T Module<T>(GameObject _modules, int _priority, params object[] _fields) where T : EnemyAIModule
    {
        // The module is added to the Modules child, where the state manager looks for modules.
        T module = _modules.AddComponent<T>();
        // Reset runs first. Then the priority and _fields are set, so both override whatever Reset
        // assigns, and an "m_Priority" entry in _fields would override _priority.
        Host.CallReset(module);
        Host.Set(module, "m_Priority", _priority);
        return Build.Set(module, _fields);
    }

    // Wanders (pausing long enough to stop before turning back) and chases the player at its preferred distance.
    static void Walker(GameObject _modules, float _aggroDistance, float _preferredDistance)
    {
        // Wandering pauses for between 0.5 and 2 seconds.
        Module<AIWanderModule>(_modules, 0, "m_pauseRange", new Vector2(0.5f, 2f));
        Module<AIAggroModule>(_modules, 1, "m_aggroDistance", _aggroDistance, "m_preferredDistance", _preferredDistance);
    }

    static AIChargeAttackModule Charge(GameObject _root, GameObject _modules, float _range, float _speed, bool _grounded)
    {
        // The speed curve ramps from 0 to full by 0.3, holds full speed to 0.8 and falls back to 0
        // at 1.
        AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.3f, 1f), new Keyframe(0.8f, 1f), new Keyframe(1f, 0f));
        // Priority 4 and a 1.2-second attack. A grounded charge does 12 damage and an airborne one
        // 6, and the cooldown bounds are 2 and 5.
        return Module<AIChargeAttackModule>(_modules, 4, "m_attackEffects", Hit(_root, _grounded ? 12 : 6), "m_AttackRange", _range,
            "m_AttackSphereRadius", 1f, "m_AttackSpherePosOffset", new Vector3(0.6f, 0f, 0f), "m_AttackLayerMask", Build.Mask("Player"),
            "m_ChargeSpeed", _speed, "m_moveSpeedCurve", curve, "m_AttackLength", new CooldownTimer(1.2f),
            "m_attackCooldownMin", 2f, "m_attackCooldownMax", 5f, "m_requireGrounded", _grounded);
    }

    static AttackEffects Hit(GameObject _attacker, int _damage)
    {
        // The attacker is passed as the root, and the third argument is left null.
        return new AttackEffects(_damage, _attacker, null);
    }

    static void Drops(GameObject _root, Vector2Int _gold, Vector2Int _souls, params (LootType, ItemRarity)[] _drops)
    {
        // One LootDrop is made per tuple; with no tuples the array is empty, not null.
        var drops = new EnemyLoot.LootDrop[_drops.Length];
        for (int i = 0; i < drops.Length; i++)
        {
            drops[i] = new EnemyLoot.LootDrop { m_lootType = _drops[i].Item1, m_rarity = _drops[i].Item2 };
        }
        // Because Build.Add reuses an existing EnemyLoot, a later call overwrites all three
        // fields.
        Build.Add<EnemyLoot>(_root, "m_goldDropRange", _gold, "m_soulsDropRange", _souls, "m_itemDrops", drops);
    }

    // A trigger child that hurts the player while touching it.
    static void TouchHitBox(GameObject _root, int _damage)
    {
        GameObject box = Build.Object("Hit Box", _root);
        // The hit box takes the Enemy layer like its root.
        box.layer = Build.Layer("Enemy");
        SphereCollider sphere = box.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        // A trigger sphere of radius 0.7 hurts on contact.
        sphere.radius = 0.7f;
        Build.Add<AIHitOnTouch>(box, "m_attackEffects", Hit(_root, _damage), "m_attackCooldown", new CooldownTimer(1f), "m_hitSFX", Build.Sound("Touch Hit"));
    }

    // A trigger that hurts the player, with a kinematic body as trigger volumes carry.
    static GameObject Hazard(string _name, GameObject _parent, Vector3 _size)
    {
        // A null parent makes the hazard its own prefab root; otherwise it is a child of _parent.
        GameObject go = _parent == null ? Build.PrefabRoot(_name) : Build.Object(_name, _parent);
        // The kinematic body is never moved by physics.
        go.AddComponent<Rigidbody>().isKinematic = true;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = _size;
        Renderer(go, _name);
        return go;
    }

    // A boss attack that lives for its clip: the clip's last frame calls DestroyObject.
    static GameObject TimedHazard(string _name, Vector3 _size)
    {
        // Passing null makes each timed hazard a standalone root, so a boss can spawn it on its
        // own.
        GameObject go = Hazard(_name, null, _size);
        States(go.AddComponent<Animator>(), "Strike");
        // AnimationEventReceiver is the receiver for the clip's DestroyObject event.
        go.AddComponent<AnimationEventReceiver>();
        return go;
    }

    static GameObject DragonStrike()
    {
        GameObject go = TimedHazard("Dragon Strike", new Vector3(2.5f, 2.5f, 1f));
        // This AttackEffects has damage 15 but no attacker object, unlike the ones Hit makes.
        Build.Add<AIHitOnTouch>(go, "m_attackEffects", new AttackEffects(15), "m_attackCooldown", new CooldownTimer(1f), "m_hitSFX", Build.Sound("Dragon Hit"));
        return Build.Prefab(go);
    }

    static GameObject VoidBeam()
    {
        GameObject go = TimedHazard("Void Beam", new Vector3(1.5f, 16f, 1f));
        // 5 damage every 0.25 seconds comes to 20 damage per second, more than the Caster's 16.
        Build.Add<BeamDamage>(go, "m_DamagePerTick", 5, "m_tickTimeInSeconds", 0.25f);
        return Build.Prefab(go);
    }

    static GameObject EnemyArrow()
    {
        GameObject arrow = Build.PrefabRoot("Enemy Arrow");
        arrow.layer = Build.Layer("Projectile");
        // The rigidbody's gravity is off; the Arrow component's own m_gravity of 2 is set below.
        arrow.AddComponent<Rigidbody>().useGravity = false;
        BoxCollider box = arrow.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(0.2f, 0.8f, 0.2f);
        Renderer(arrow, "Enemy Arrow");
        // The arrow hits only the Player layer and is stopped by the Level layer.
        Build.Add<Arrow>(arrow, "m_speed", 14f, "m_gravity", 2f, "m_layerMask", Build.Mask("Player"), "m_levelColliderMask", Build.Mask("Level"));
        return Build.Prefab(arrow);
    }

    // The shield crystal: spawned 8 above the floor, its body stands on the floor; lines run to the bosses' shields.
    static GameObject Crystal()
    {
        GameObject root = Build.PrefabRoot("Crystal");
        root.layer = Build.Layer("Enemy");
        BoxCollider box = root.AddComponent<BoxCollider>();
        // With the crystal spawned 8 above the floor, a centre at -6.5 puts the box's centre 1.5
        // above the floor, and its 3 height then spans 0 to 3 above the floor.
        box.center = new Vector3(0f, -6.5f, 0f);
        box.size = new Vector3(1.2f, 3f, 1f);
        GameObject sprite = Build.Object("Sprite", root, new Vector3(0f, -6.5f, 0f));
        // A crystal breaks after 20 damage.
        Build.Add<Enemy>(root, "m_bloodColour", Blood(), "m_spriteRenderer", Renderer(sprite, "Crystal"), "m_MaxHealth", 20, "m_Health", 20);
        // Two line renderers, one for each boss's shield.
        Build.Add<GaiaVoidObelisk>(root, "m_lineRenderer1", Line(root, "Line 1"), "m_lineRenderer2", Line(root, "Line 2"));
        sprite.AddComponent<HitFlash>();
        Build.Add<EnemySFX>(sprite, "m_hitSFX", Build.Sound("Crystal Hit"), "m_dieSFX", Build.Sound("Crystal Break"));
        return Build.Prefab(root);
    }

    static LineRenderer Line(GameObject _parent, string _name)
    {
        LineRenderer line = Build.Object(_name, _parent).AddComponent<LineRenderer>();
        // Both ends start at the same point 5 below the root, so each line starts with zero
        // length.
        line.SetPosition(0, new Vector3(0f, -5f, 0f));
        line.SetPosition(1, new Vector3(0f, -5f, 0f));
        return line;
    }

    // Spikes that grow, sink and then remove their parent; touching them kills the player.
    static GameObject Thorns()
    {
        GameObject root = Build.PrefabRoot("Thorns");
        GameObject spikes = Hazard("Spikes", root, new Vector3(2f, 3f, 1f));
        // The spikes start at 0.15 scale in x and y.
        spikes.transform.localScale = new Vector3(0.15f, 0.15f, 1f);
        // The extend and retract tweens take 0.4 and 0.5 seconds, and the retract ends at y -3.
        Build.Add<Thorns>(spikes, "m_extendTweenType", LeanTweenType.easeOutElastic, "m_extendTime", 0.4f,
            "m_reatractTweenType", LeanTweenType.easeOutQuad, "m_retractTime", 0.5f, "m_retractPosY", -3f);
        return Build.Prefab(root);
    }

    static GameObject Shield(GameObject _root)
    {
        GameObject shield = Build.Object("Shield", _root);
        Renderer(shield, "Shield");
        // The shield starts hidden.
        shield.SetActive(false);
        return shield;
    }

    static GameObject Icon(GameObject _parent, string _name)
    {
        GameObject icon = Build.Object(_name + " Icon", _parent);
        Renderer(icon, _name + " Icon");
        // The icon starts hidden.
        icon.SetActive(false);
        return icon;
    }

    // Effect prefabs: one-shots play once and remove themselves; status loops stay on the enemy.
    static GameObject Fx(string _name, bool _oneShot)
    {
        GameObject go = Build.PrefabRoot(_name);
        ParticleSystem.MainModule main = go.AddComponent<ParticleSystem>().main;
        // A one-shot plays once on awake and is destroyed when it stops. A status loop loops,
        // waits to be played and is never destroyed by stopping.
        main.loop = !_oneShot;
        main.playOnAwake = _oneShot;
        main.duration = 0.5f;
        main.startLifetime = 0.5f;
        main.maxParticles = 20;
        main.stopAction = _oneShot ? ParticleSystemStopAction.Destroy : ParticleSystemStopAction.None;
        return Build.Prefab(go);
    }

    static SpriteRenderer Renderer(GameObject _go, string _sprite)
    {
        SpriteRenderer renderer = _go.AddComponent<SpriteRenderer>();
        renderer.sprite = Build.Sprite(_sprite);
        return renderer;
    }

    static void States(Animator _animator, params string[] _states)
    {
        foreach (string state in _states)
        {
            _animator.AddState(state);
        }
    }

    static Gradient Blood()
    {
        Gradient blood = new Gradient();
        // The gradient runs from dark red to a brighter red and is fully opaque at both ends.
        blood.SetKeys(new[] { new GradientColorKey(new Color(0.45f, 0f, 0f), 0f), new GradientColorKey(new Color(0.85f, 0.1f, 0.1f), 1f) },
            new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
        return blood;
    }

    // The inspector's foldout of a serialized struct field.
    static void SetStruct(Object _target, string _field, params object[] _values)
    {
        // Host.Get returns the struct boxed as an object; SetValue on a field then changes that
        // box in place.
        object value = Host.Get<object>(_target, _field);
        for (int i = 0; i < _values.Length; i += 2)
        {
            value.GetType().GetField((string)_values[i]).SetValue(value, _values[i + 1]);
        }
        // Writing the box back is what stores the change. Without it, the edits live only in the
        // box.
        Host.Set(_target, _field, value);
    }

    // An entry of EnemyAIModule's animation event list (its element type is private to the module).
    static object ModuleEvent(string _message, UnityEvent _event)
    {
        // The element type is private to EnemyAIModule, so it has to be found with
        // BindingFlags.NonPublic.
        Type type = typeof(EnemyAIModule).GetNestedType("ModuleEvent", BindingFlags.NonPublic);
        object entry = Activator.CreateInstance(type);
        type.GetField("m_eventMessage").SetValue(entry, _message);
        type.GetField("m_event").SetValue(entry, _event);
        return entry;
    }
}
