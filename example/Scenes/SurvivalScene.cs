// The survival scene as the scene file holds it: level, player, managers, HUD and menus, the enemy prefabs in the
// spawner. Built under an inactive root that wakes at the end, like Unity loading the scene. Public fields are handles.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Make = Build;

public partial class SurvivalScene
{
    /// <summary>
    /// Fields are filled in the order BuildAll runs. Player and Inventory, set in BuildPlayer,
    /// already exist when BuildUI adds listeners that target them.
    /// </summary>
    public GameObject Root, PlayerObject, SpriteObject, MainCamera, Floor, PauseMenu, ShopUI, BossHealthBar, GameOverPanel;
    public GameObject SoulParticles, DroppedItemPrefab, MeleePrefab, RangedPrefab, FlyerPrefab, GaiaPrefab, VoidPrefab;
    /// <summary>
    /// Four pickups copied from DroppedItemPrefab into the level, each with its own item.
    /// </summary>
    public DroppedItem DroppedDagger, DroppedBow, DroppedBomb, DroppedSwingUnlock;
    public Player Player;
    public PlayerInventory Inventory;
    public PlayerInput PlayerInput;
    public GroundedCharacterController Controller;
    public AbilityModuleManager Abilities;
    public WeaponSlot Slot1, Slot2;
    public SpriteAnimator SpriteAnimator;
    public Animator PlayerAnimator;
    public RollModule Roll;
    public GroundPoundModule GroundPound;
    public SwingModule Swing;
    public ThrowModule Throw;
    public StunnedModule Stunned;
    public CollectParticles Collect;
    public SurvivalGameManager Game;
    public SurvivalSpawner Spawner;
    public HUDManager Hud;
    public TextMeshProUGUI HealthText, ManaText, GoldText, SoulsText, RoundText, TimeText, PotionsText;
    public Image HealthFill, ManaFill, ThrowCooldownFill, Weapon1Icon, Weapon1BG, Weapon2Icon, Weapon2BG, AbilityIcon, AbilityBG;
    public CanvasGroup HitFlash;
    public PauseMenuInventory PauseInventory;
    public Button ResumeButton, SwitchButton;
    /// <summary>
    /// BuyButtons and InspectButtons hold four buttons each, one per ability unlock. ShopButtons
    /// holds one per shop ware.
    /// </summary>
    public Button[] BuyButtons, InspectButtons, ShopButtons;
    public Shop Shop;
    public WeaponSelectMenu WeaponSelect;
    public DroppedItemUI DroppedItemUI;
    public GameObject DroppedItemPopup;
    public TextMeshProUGUI PopupTitle, InspectorTitle;
    public LootFactory Loot;
    public CameraShake CameraShake;
    public TimeManager TimeManager;
    public MusicController Music;
    public BossHealthPool BossHealth;
    public EnemyScaling Scaling;
    public PlayerStats Stats;
    public GoldParticlesManager Gold;
    public SoulParticleManager Souls;
    public BreakableFloor BreakableFloor;
    public AbilityUnlockTrigger UnlockTrigger;
    public LevelStartAbilityLock StartLock;
    public LootLockerLeaderboards Leaderboards;
    public LeaderboardSubmission Submission;
    public TextMeshProUGUI RoundReached, RoundRank, SoulsCollected, SoulsRank;

    // A fresh world, or, after the menu, the scene the menu loads (the backend, chain and wallet stay).
    public static SurvivalScene Build(bool _afterMenu = false)
    {
        // Unlike MenuScene.Build, neither path clears static values here.
        if (_afterMenu)
        {
            Host.LoadScene();
        }
        else
        {
            Host.Reset();
        }
        var s = new SurvivalScene();
        s.BuildAll();
        return s;
    }

    /// <summary>
    /// Items and enemy prefabs come first, because the loot factory, inventory, shop and spawner
    /// take them as field values. BuildPlayer runs before the game manager because
    /// LevelStartAbilityLock needs Controller. BuildUI runs before SurvivalGameManager because that
    /// takes PauseMenu and WeaponSelect.
    /// </summary>
    void BuildAll()
    {
        BuildItems();
        MeleePrefab = EnemyPrefabs.Melee();
        RangedPrefab = EnemyPrefabs.Ranged();
        FlyerPrefab = EnemyPrefabs.Flyer();
        GaiaPrefab = EnemyPrefabs.GaiaBoss();
        VoidPrefab = EnemyPrefabs.VoidBoss();
        // The ground pound and swing attack checks in BuildPlayer share this enemy mask.
        LayerMask enemy = Make.Mask("Enemy");

        Root = Make.Scene("Survival");
        PlayerInput = Make.Object("Player Input", Root).AddComponent<PlayerInput>();

        // The rig carries a second Camera for CameraShake, and the child carries the main one.
        // Both objects are tagged MainCamera.
        GameObject rig = Make.Object("Camera Rig", Root, new Vector3(0f, 5f, -10f));
        rig.tag = "MainCamera";
        Camera shakeCamera = rig.AddComponent<Camera>();
        // Disabled, so by default only the child Main Camera's Camera renders.
        shakeCamera.enabled = false;
        MainCamera = Make.Object("Main Camera", rig);
        MainCamera.tag = "MainCamera";
        CameraShake = Make.Add<CameraShake>(rig, "m_camera", MainCamera.AddComponent<Camera>(), "m_shakeCamera", shakeCamera);

        // Level: a wide floor, a breakable slab on it, the swing anchors' ceiling (a trigger), a ground pound unlock.
        GameObject level = Make.Object("Level", Root);
        // The floor is 120 units wide, centred at x 0 and y -1 with height 2, so its top is at y
        // 0. The slab, centred at y 0.25 with height 0.5, spans y 0 to 0.5 on top of it.
        Floor = Solid("Floor", level, new Vector3(0f, -1f, 0f), new Vector3(120f, 2f, 4f));
        GameObject slab = Solid("Breakable Floor", level, new Vector3(8f, 0.25f, 0f), new Vector3(3f, 0.5f, 4f));
        BreakableFloor = Make.Add<BreakableFloor>(slab, "m_breakPS", PS(Make.Object("Break PS", slab), false));
        GameObject ceiling = Make.Object("Swing Anchors", level, new Vector3(0f, 9f, 0f));
        // The ceiling trigger is as wide as the floor at 120 units and one unit thick, centred at
        // y 9.
        Trigger(ceiling, new Vector3(120f, 1f, 4f));
        GameObject unlock = Make.Object("Ground Pound Unlock", level, new Vector3(-5f, 1f, 0f));
        Trigger(unlock, new Vector3(1f, 3f, 1f));
        // This trigger's list names only GroundPound, and m_DisableAfterTriggering is true.
        // StartLock's list, built by the same List helper with true, names four abilities
        // including GroundPound.
        UnlockTrigger = Make.Add<AbilityUnlockTrigger>(unlock, "m_List", List(false, "GroundPound"), "m_DisableAfterTriggering", true);

        // The prefab is a 0.5-unit physics box on the Item layer. A larger 2×2 Pickup trigger
        // child carries the sprite and the DroppedItem script, which Dropped later finds in the
        // children.
        GameObject drop = Make.PrefabRoot("Dropped Item");
        drop.layer = Make.Layer("Item");
        drop.AddComponent<Rigidbody>();
        drop.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        GameObject pickup = Make.Object("Pickup", drop);
        pickup.layer = drop.layer;
        Trigger(pickup, new Vector3(2f, 2f, 1f));
        pickup.AddComponent<SpriteRenderer>();
        pickup.AddComponent<DroppedItem>();
        DroppedItemPrefab = Make.Prefab(drop);
        // The x positions spread the four pickups on both sides of the player's start at x 0:
        // dagger at 3, bow at 13, bomb at -3, swing unlock at -8.
        DroppedDagger = Dropped(level, Dagger, 3f);
        DroppedBow = Dropped(level, MultishotBow, 13f);
        DroppedBomb = Dropped(level, Bomb, -3f);
        DroppedSwingUnlock = Dropped(level, SwingUnlock, -8f);

        BuildPlayer(enemy);

        GameObject gm = Make.Object("Game Manager", Root);
        Stats = gm.AddComponent<PlayerStats>();
        Scaling = gm.AddComponent<EnemyScaling>();
        // LootFactory's tables list five primary, three magic and two thrown weapons, and Potion
        // is the only potion.
        Loot = Make.Add<LootFactory>(gm, "m_droppedItemPrefab", DroppedItemPrefab,
            "m_primaryWeapons", new SO_EquippedWeaponBase[] { Sword, LegendarySword, Dagger, Bow, MultishotBow },
            "m_magicWeapons", new SO_EquippedWeaponBase[] { FireBlast, MagicBlast, CrystalRaise },
            "m_thrownWeapons", new SO_ThrownWeaponBase[] { ThrowingKnife, Bomb }, "m_potions", new[] { Potion });
        StartLock = Make.Add<LevelStartAbilityLock>(gm, "m_Character", Controller, "m_List", List(true, "Roll", "DoubleJump", "GroundPound", "Swing"));

        GameObject music = Make.Object("Music", Root);
        // Round music starts at volume 0.1, and the boss and shop tracks start at 0. All three
        // loop and play on awake, so only round music is audible at first. The transition time is
        // 1 s.
        Music = Make.Add<MusicController>(music, "m_transitionTime", 1f, "m_roundMusic", Source(music, "Round Music"),
            "m_bossMusic", Source(music, "Boss Music", _volume: 0f), "m_shopMusic", Source(music, "Shop Music", _volume: 0f));

        // Spawn area is x -30 to 30 and y 0 to 14. The rows read prefab, cost, unlock round,
        // flyer: melee costs 1 from round 1, ranged 1 from round 2, and the flyer 2 from round 2
        // and is marked a flyer.
        Spawner = Make.Add<SurvivalSpawner>(Make.Object("Spawner", Root), "m_areaMin", new Vector2(-30f, 0f),
            "m_areaMax", new Vector2(30f, 14f), "m_groundEnemies", new[] { MeleePrefab, RangedPrefab }, "m_airEnemies", new[] { FlyerPrefab },
            "m_bossEnemies", new[] { GaiaPrefab, VoidPrefab },
            "m_enemySpawns", Spawns(MeleePrefab, 1, 1, false, RangedPrefab, 1, 2, false, FlyerPrefab, 2, 2, true));

        GameObject gold = Make.Object("Gold Particles", Root);
        Gold = Make.Add<GoldParticlesManager>(gold, "m_goldPS", PS(Make.Object("Gold PS", gold), false));
        GameObject souls = Make.Object("Soul Particles", Root);
        SoulParticles = Make.Object("Soul PS", souls);
        // World simulation space keeps emitted souls where they were released rather than moving
        // with the emitter. Each one lives 3 s, and at most 100 exist at once.
        ParticleSystem soulPS = PS(SoulParticles, false);
        ParticleSystem.MainModule soulMain = soulPS.main;
        soulMain.simulationSpace = ParticleSystemSimulationSpace.World;
        soulMain.startLifetime = 3f;
        soulMain.maxParticles = 100;
        Souls = Make.Add<SoulParticleManager>(souls, "m_soulPS", soulPS);
        GameObject soulSprite = Make.PrefabRoot("Soul Sprite");
        soulSprite.AddComponent<SpriteRenderer>().sprite = Make.Sprite("Soul");
        // The soul sprite prefab goes to AttachGameObjectsToParticles on the same object as the
        // soul particle system.
        Make.Add<AttachGameObjectsToParticles>(SoulParticles, "m_Prefab", Make.Prefab(soulSprite));

        BuildUI();
        // The sequence has five entries: three NORMAL rounds, then SHOP, then BOSS.
        // m_roundsBetweenShop is 2.
        Game = Make.Add<SurvivalGameManager>(gm, "m_roundsBetweenShop", 2, "m_roundChangedSFX", Make.Sound("Round"),
            "m_pauseMenu", PauseMenu, "m_weaponSelectMenu", WeaponSelect,
            "m_roundSequence", new[] { RoundType.NORMAL, RoundType.NORMAL, RoundType.NORMAL, RoundType.SHOP, RoundType.BOSS });
        TimeManager = gm.AddComponent<TimeManager>();
        // Resume calls PlayPause on the game manager. It is connected here, not in BuildUI,
        // because Game only exists after BuildUI has made the button.
        ResumeButton.onClick.AddPersistentListener(Game, "PlayPause");
        Make.Object("Event System", Root).AddComponent<EventSystem>();
        Root.SetActive(true);
    }

    void BuildPlayer(LayerMask _enemy)
    {
        PlayerObject = Make.Object("Player", Root, new Vector3(0f, 1f, 0f));
        PlayerObject.tag = "Player";
        PlayerObject.layer = Make.Layer("Player");
        PlayerObject.AddComponent<CapsuleCollider>();
        // The collider and ability manager are added before GroundedCharacterController, which
        // takes both as field values.
        ControlledCapsuleCollider body = PlayerObject.AddComponent<ControlledCapsuleCollider>();
        // Starting kit: Sword in slot 1, ThrowingKnife as the ability, Potion in the potion slot.
        Inventory = Make.Add<PlayerInventory>(PlayerObject, "m_equipSlot1", Sword, "m_abilitySlot1", ThrowingKnife,
            "m_potionSlot", Potion, "m_equipSFX", Make.Sound("Equip"));
        Player = PlayerObject.AddComponent<Player>();
        Abilities = PlayerObject.AddComponent<AbilityModuleManager>();
        Controller = Make.Add<GroundedCharacterController>(PlayerObject, "m_ControlledCollider", body, "m_AbilityModuleManager", Abilities);
        Collect = Make.Add<CollectParticles>(PlayerObject, "m_collectSoulPS", PS(Make.Object("Collect Soul PS", PlayerObject), false));

        SpriteObject = Make.Object("Sprite", PlayerObject);
        SpriteRenderer renderer = SpriteObject.AddComponent<SpriteRenderer>();
        renderer.sprite = Make.Sprite("Player");
        PlayerAnimator = SpriteObject.AddComponent<Animator>();
        foreach (string state in new[] { "Idle", "Run", "Jump", "Falling", "Roll", "Stomp", "StompGround", "Swing", "Throw", "LowThrow",
            "Sword1", "Sword2", "Sword3", "SwordSpin", "Dagger1", "Dagger2", "Dagger3", "BowAttack", "MagicAttack", "MagicBlast", "MagicAttackGround" })
        {
            PlayerAnimator.AddState(state);
        }
        SpriteAnimator = SpriteObject.AddComponent<SpriteAnimator>();
        Make.Add<SwordEffects>(SpriteObject, "m_spriteAnimator", SpriteAnimator, "m_characterController", Controller,
            "m_spriteTransform", SpriteObject.transform, "m_slashEffects", new[] { Slash("SwordAttack"), Slash("DaggerAttack") });
        Make.Add<GroundPoundEffects>(SpriteObject, "m_characterController", Controller, "m_spriteAnimator", SpriteAnimator,
            "m_PSGroundPoundAir", PS(Make.Object("Ground Pound Air", SpriteObject), false),
            "m_PSGroundPoundSlam", PS(Make.Object("Ground Pound Slam", SpriteObject), false));
        // Footstep uses a non-looping source, so its clip is 11025 samples, and it does not play
        // on awake. The listener plays it. Nested builds the single SFXEvent entry that ties the
        // "Footstep" message to this event.
        var footstep = new UnityEngine.Events.UnityEvent();
        footstep.AddPersistentListener(Source(SpriteObject, "Footstep", false), "Play");
        Make.Add<PlayerSFX>(SpriteObject, "m_spriteAnimator", SpriteAnimator, "m_animationEvents",
            Nested(typeof(PlayerSFX), "SFXEvent", "m_eventMessage", "Footstep", "m_event", footstep));
        Make.Set(Player, "m_MaxHealth", 100, "m_maxMana", 100, "m_deathEffects", Fx("Player Death"), "m_CharacterController", Controller,
            "m_healthPotionSFX", Make.Sound("Potion"), "m_spriteRenderer", renderer);

        GameObject modules = Make.Object("Modules", PlayerObject);
        // The ability manager is given the Modules transform. Every module below is added to it
        // or, for the weapon slots, to a child of it.
        Make.Set(Abilities, "m_ModuleObject", modules.transform);
        // Priorities in this build: Stunned 100, GroundPound 6, Roll and DoubleJump 5, Swing 4,
        // Throw 3, and both weapon slots 2.
        Roll = Make.Add<RollModule>(modules, "m_ModuleName", "Roll", "m_Priority", 5, "m_RollLength", new CooldownTimer(0.5f),
            "m_RollCooldown", new CooldownTimer(1f), "m_MinRollLength", new CooldownTimer(0.2f), "m_StartSpeed", 16f, "m_rollSFX", Make.Sound("Roll"));
        // The ground attack box has half extents 3, 1, 1, so it measures 6 × 2 × 2 and is centred
        // half a unit below the player. GroundPound's level mask is Level only.
        GroundPound = Make.Add<GroundPoundModule>(modules, "m_ModuleName", "GroundPound", "m_Priority", 6, "m_GroundDelay", 0.3f,
            "m_StartSpeed", 5f, "m_Acceleration", 80f, "m_AttackSphereRadius", 2.5f, "m_GroundAttackBoxOffset", new Vector3(0f, -0.5f, 0f),
            "m_GroundAttackBoxHalfExtents", new Vector3(3f, 1f, 1f), "m_KnockDownPower", 8f, "m_LayerMask", _enemy,
            "m_LevelLayerMask", Make.Mask("Level"), "m_FireEffectPS", Fx("Ground Pound Fire"),
            "m_airSFX", Make.Sound("Pound Air"), "m_poundSFX", Make.Sound("Pound"));
        Make.Add<DoubleJumpModule>(modules, "m_ModuleName", "DoubleJump", "m_Priority", 5);
        // Swing's level mask takes Default as well as Level, unlike GroundPound's. Its 1.2-radius
        // attack sphere sits 0.5 units ahead and deals 15.
        Swing = Make.Add<SwingModule>(modules, "m_ModuleName", "Swing", "m_Priority", 4, "m_AttackSpherePosOffset", new Vector3(0.5f, 0f, 0f),
            "m_swingSpeed", 14f, "m_swingRange", 12f, "m_maxYVelInfluence", 5f, "m_initialSwingAngle", new Vector2(1f, 1f),
            "m_lineRenderer", Make.Object("Rope", PlayerObject).AddComponent<LineRenderer>(), "m_lineRendererInterp", 10f,
            "m_lineRendererOffset", new Vector2(0f, 0.5f), "m_AttackSphereRadius", 1.2f, "m_Damage", 15, "m_LayerMask", _enemy,
            "m_levelLayerMask", Make.Mask("Level", "Default"), "m_swingSFX", Make.Sound("Swing"));

        // The thrown prefab has gravity off and a ConstantForce on the Projectile layer. Its
        // trigger is 0.5 across, and ThrowableItem's radius of 0.25 is half of that.
        GameObject thrown = Make.PrefabRoot("Thrown Item");
        thrown.layer = Make.Layer("Projectile");
        thrown.AddComponent<Rigidbody>().useGravity = false;
        thrown.AddComponent<ConstantForce>();
        thrown.AddComponent<SpriteRenderer>();
        Trigger(thrown, new Vector3(0.5f, 0.5f, 0.5f));
        Make.Add<ThrowableItem>(thrown, "radius", 0.25f);
        Throw = Make.Add<ThrowModule>(modules, "m_ModuleName", "Throw", "m_Priority", 3, "m_InputString", "Throw",
            "m_throwableObject", Make.Prefab(thrown), "m_throwSFX", Make.Sound("Throw"));
        Stunned = Make.Add<StunnedModule>(modules, "m_ModuleName", "Stunned", "m_Priority", 100);
        // Both slots share priority 2 and differ only in input name, slot number and their own
        // child object under Modules.
        Slot1 = Make.Add<WeaponSlot>(Make.Object("Weapon Slot 1", modules), "m_ModuleName", "WeaponSlot1", "m_Priority", 2,
            "m_InputString", "Attack1", "m_slotNumber", 1);
        Slot2 = Make.Add<WeaponSlot>(Make.Object("Weapon Slot 2", modules), "m_ModuleName", "WeaponSlot2", "m_Priority", 2,
            "m_InputString", "Attack2", "m_slotNumber", 2);
    }

    void BuildUI()
    {
        GameObject canvas = Make.Object("Canvas", Root);
        GameObject hud = Make.Object("HUD", canvas);
        // Each assignment fills HUDManager's field and also keeps the handle in a public field, so
        // callers reach the same text or image.
        Hud = Make.Add<HUDManager>(hud, "m_healthBarFill", HealthFill = Img(hud, "Health Fill"), "m_healthText", HealthText = Text(hud, "Health"),
            "m_manaBarFill", ManaFill = Img(hud, "Mana Fill"), "m_manaText", ManaText = Text(hud, "Mana"), "m_goldText", GoldText = Text(hud, "Gold"),
            "m_soulsText", SoulsText = Text(hud, "Souls"), "m_roundText", RoundText = Text(hud, "Round"), "m_timeText", TimeText = Text(hud, "Time"),
            "m_healthPotsText", PotionsText = Text(hud, "Potions"), "m_weaponSlot1", Weapon1Icon = Img(hud, "Weapon 1"),
            "m_weaponSlot1BG", Weapon1BG = Img(hud, "Weapon 1 BG"), "m_weaponSlot2", Weapon2Icon = Img(hud, "Weapon 2"),
            "m_weaponSlot2BG", Weapon2BG = Img(hud, "Weapon 2 BG"), "m_abilitySlot1", AbilityIcon = Img(hud, "Ability"),
            "m_abilitySlot1BG", AbilityBG = Img(hud, "Ability BG"));
        ThrowCooldownFill = Img(hud, "Throw Cooldown");
        Host.Set(Hud, "m_thrownCooldownUI", ThrowCooldownFill.gameObject.AddComponent<UICooldownImageFill>());
        GameObject flash = Make.Object("Hit Flash", canvas);
        HitFlash = flash.AddComponent<CanvasGroup>();
        // The hit flash starts invisible at alpha 0.
        HitFlash.alpha = 0f;
        flash.AddComponent<HUDHitFlash>();

        GameObject dropUI = Make.Object("Dropped Item UI", canvas);
        DroppedItemPopup = Make.Object("Popup", dropUI);
        // The popup's texts and images are created as children of the popup. PopupTitle reads back
        // the title text DroppedItemUI was given.
        DroppedItemUI = Make.Add<DroppedItemUI>(dropUI, InspectorFields(DroppedItemPopup, "m_popUpBox", DroppedItemPopup));
        PopupTitle = Host.Get<TextMeshProUGUI>(DroppedItemUI, "m_itemTitle");
        DroppedItemPopup.SetActive(false);

        GameObject select = Make.Object("Weapon Select Menu", canvas);
        // Three inspectors, one for the new weapon and one for each equipped weapon, each with its
        // own full set of inspector fields.
        WeaponSelect = Make.Add<WeaponSelectMenu>(select, "m_newWeaponUI", Inspector(select, "New"),
            "m_equippedWeapon1UI", Inspector(select, "Equipped 1"), "m_equippedWeapon2UI", Inspector(select, "Equipped 2"));
        select.SetActive(false);

        PauseMenu = Make.Object("Pause Menu", canvas);
        // Ambience sits on the root as a looping source at volume 0.1.
        Make.Add<PauseMenu>(PauseMenu, "m_ambience", Source(Root, "Ambience"));
        ResumeButton = Make.Object("Resume", PauseMenu).AddComponent<Button>();
        ResumeButton.gameObject.AddComponent<MenuOption>();
        ResumeButton.gameObject.AddComponent<SelectOnEnable>();
        SwitchButton = Make.Object("Switch Weapons", PauseMenu).AddComponent<Button>();
        // unlocks[i] owns index i of the locked, buy and input arrays and of BuyButtons. The order
        // is slide, double jump, ground pound, swing.
        SO_AbilityUnlock[] unlocks = { SlideUnlock, DoubleJumpUnlock, GroundPoundUnlock, SwingUnlock };
        GameObject[] locked = new GameObject[4], buy = new GameObject[4], input = new GameObject[4];
        BuyButtons = new Button[4];
        InspectButtons = new Button[4];
        for (int i = 0; i < 4; i++)
        {
            locked[i] = Make.Object("Locked " + i, PauseMenu);
            buy[i] = Make.Object("Buy " + unlocks[i].GetItemName(), PauseMenu);
            BuyButtons[i] = buy[i].AddComponent<Button>();
            buy[i].AddComponent<ScaleOnHover>();
            input[i] = Make.Object("Input " + i, PauseMenu);
            input[i].SetActive(false);
            // Inspect buttons are named 1 to 4, matching the number their listener passes.
            InspectButtons[i] = Make.Object("Inspect " + (i + 1), PauseMenu).AddComponent<Button>();
        }
        WeaponInspector inspector = Inspector(PauseMenu, "Inspector");
        InspectorTitle = Host.Get<TextMeshProUGUI>(inspector, "m_itemTitle");
        PauseInventory = Make.Add<PauseMenuInventory>(PauseMenu, "m_weaponInspector", inspector,
            "m_weapon1Sprite", Img(PauseMenu, "Weapon 1"), "m_weapon1SpriteBG", Img(PauseMenu, "Weapon 1 BG"),
            "m_weapon2Sprite", Img(PauseMenu, "Weapon 2"), "m_weapon2SpriteBG", Img(PauseMenu, "Weapon 2 BG"),
            "m_thrownWeaponSprite", Img(PauseMenu, "Thrown"), "m_thrownWeaponSpriteBG", Img(PauseMenu, "Thrown BG"),
            "m_potionSprite", Img(PauseMenu, "Potion"), "m_potionSpriteBG", Img(PauseMenu, "Potion BG"),
            "m_abilityLockedImages", locked, "m_abilityBuyButton", buy, "m_abilityInputButton", input, "m_weaponSwitchButton", SwitchButton.gameObject);
        for (int i = 0; i < 4; i++)
        {
            // Clicking buy button i buys unlocks[i], and hovering it inspects that same unlock.
            // Inspect button i passes the number i + 1; for example, the third passes 3.
            BuyButtons[i].onClick.AddPersistentListener(PauseInventory, "BuyAbility", unlocks[i]);
            Host.Get<UnityEngine.Events.UnityEvent>(Make.Add<UIHover>(buy[i]), "m_onHover").AddPersistentListener(PauseInventory, "InspectWeapon", unlocks[i]);
            InspectButtons[i].onClick.AddPersistentListener(PauseInventory, "InspectWeapon", i + 1);
        }
        // Listener order matters: the primary weapons are switched first, and SetupIcons then
        // redraws the pause icons from the new state.
        SwitchButton.onClick.AddPersistentListener(Inventory, "SwitchPrimaryWeapons");
        SwitchButton.onClick.AddPersistentListener(PauseInventory, "SetupIcons");
        // Hidden only after all its listeners are in place. SurvivalGameManager later receives it
        // as m_pauseMenu.
        PauseMenu.SetActive(false);

        GameObject shop = Make.Object("Shop", canvas);
        ShopUI = Make.Object("Shop UI", shop);
        Text(ShopUI, "Continue").text = "Press F to continue";
        ShopUI.SetActive(false);
        Shop = Make.Add<Shop>(shop, "m_shopUI", ShopUI);
        // Each ware gets a button named after it, and its click calls BuyItem with that ware.
        SO_ItemBase[] wares = { LegendarySword, Bow, Potion };
        ShopButtons = new Button[wares.Length];
        for (int i = 0; i < wares.Length; i++)
        {
            ShopButtons[i] = Make.Object("Buy " + wares[i].GetItemName(), ShopUI).AddComponent<Button>();
            ShopButtons[i].onClick.AddPersistentListener(Shop, "BuyItem", wares[i]);
        }

        GameObject boss = Make.Object("Boss Health", canvas);
        BossHealthBar = Make.Object("Boss Health Bar", boss);
        // The bar's fill is a child image. The bar starts hidden, and BossHealthPool holds it.
        Img(BossHealthBar, "Fill");
        BossHealthBar.SetActive(false);
        BossHealth = Make.Add<BossHealthPool>(boss, "m_bossHealthBar", BossHealthBar);

        GameObject gameOver = Make.Object("Game Over", canvas);
        // The game-over object has its own LootLockerLeaderboards component, apart from the menu
        // scene's.
        Leaderboards = gameOver.AddComponent<LootLockerLeaderboards>();
        GameOverPanel = Make.Object("Panel", gameOver);
        Submission = Make.Add<LeaderboardSubmission>(gameOver, "m_roundReached", RoundReached = Text(GameOverPanel, "Round Reached"),
            "m_roundReachedRank", RoundRank = Text(GameOverPanel, "Round Rank"), "m_soulsCollected", SoulsCollected = Text(GameOverPanel, "Souls Collected"),
            "m_soulsCollectedRank", SoulsRank = Text(GameOverPanel, "Souls Rank"));
        Make.Add<IncreaseOnEnable>(RoundReached.gameObject, "m_time", 0.5f, "m_tweenType", LeanTweenType.easeOutExpo);
        GameOverPanel.SetActive(false);
        // On death the two listeners run in order: the panel appears, then the scores are sent.
        Player.HasDied.AddPersistentListener(GameOverPanel, "SetActive", true);
        Player.HasDied.AddPersistentListener(Submission, "SendScoresToLeaderboard");
    }

    // The fields WeaponInspector and DroppedItemUI share: texts, icon, background, rarity colours.
    static object[] InspectorFields(GameObject _parent, params object[] _more)
    {
        // Each call creates new text and image children under _parent, so every inspector gets its
        // own. The list holds 13 name/value pairs, which is 26 entries.
        object[] fields = { "m_itemType", Text(_parent, "Type"), "m_itemTitle", Text(_parent, "Title"), "m_itemDescription", Text(_parent, "Description"),
            "m_weaponDamage", Text(_parent, "Damage"), "m_weaponPassives", Text(_parent, "Passives"), "m_itemIcon", Img(_parent, "Icon"),
            "m_itemIconBG", Img(_parent, "Icon BG"), "m_backgroundImage", Img(_parent, "Background"),
            "m_rustyColour", new Color(0.55f, 0.35f, 0.2f), "m_commonColour", new Color(0.7f, 0.7f, 0.7f), "m_rareColour", new Color(0.2f, 0.5f, 1f),
            "m_epicColour", new Color(0.6f, 0.2f, 0.9f), "m_legendaryColour", new Color(1f, 0.6f, 0.1f) };
        // _more follows the common pairs. For DroppedItemUI, m_popUpBox adds one pair, giving 28
        // entries.
        object[] all = new object[fields.Length + _more.Length];
        fields.CopyTo(all, 0);
        _more.CopyTo(all, fields.Length);
        return all;
    }

    static WeaponInspector Inspector(GameObject _parent, string _name)
    {
        GameObject go = Make.Object(_name, _parent);
        return Make.Add<WeaponInspector>(go, InspectorFields(go));
    }

    DroppedItem Dropped(GameObject _parent, SO_ItemBase _item, float _x)
    {
        // Placed under the level at height 0.25, so the 0.5 box rests on the floor's top at y 0.
        // Passing true to GetComponentInChildren also finds DroppedItem when Pickup is inactive.
        GameObject go = UnityEngine.Object.Instantiate(DroppedItemPrefab, new Vector3(_x, 0.25f, 0f), Quaternion.identity, _parent.transform);
        return Make.Set(go.GetComponentInChildren<DroppedItem>(true), "m_item", _item);
    }

    static GameObject Solid(string _name, GameObject _parent, Vector3 _position, Vector3 _size)
    {
        GameObject go = Make.Object(_name, _parent, _position);
        // The Level layer is the one named in GroundPound's and Swing's level masks.
        go.layer = Make.Layer("Level");
        go.AddComponent<BoxCollider>().size = _size;
        return go;
    }

    // Music and ambience loop and play on awake (the music the controller fades in starts silent); a
    // sound effect (not looping) is played from code.
    static AudioSource Source(GameObject _parent, string _name, bool _loop = true, float _volume = 0.1f)
    {
        AudioSource source = Make.Object(_name, _parent).AddComponent<AudioSource>();
        // Mono clips at 44100 Hz: a looping source gets 441000 samples, which is 10 s, and a
        // one-shot gets 11025, which is 0.25 s.
        source.clip = AudioClip.Create(_name, _loop ? 441000 : 11025, 1, 44100, false);
        // playOnAwake follows loop, so only looping sources start by themselves. A looping source
        // at volume 0 plays without being heard.
        source.loop = source.playOnAwake = _loop;
        source.volume = _volume;
        return source;
    }

    static TextMeshProUGUI Text(GameObject _parent, string _name) => Make.Object(_name, _parent).AddComponent<TextMeshProUGUI>();

    static Image Img(GameObject _parent, string _name) => Make.Object(_name, _parent).AddComponent<Image>();

    SwordEffects.SlashEffect Slash(string _event)
    {
        // Each slash particle object sits 0.8 units ahead of the sprite and is named after the
        // animation event it answers.
        return new SwordEffects.SlashEffect { m_particleSystem = PS(Make.Object(_event + " Slash", SpriteObject, new Vector3(0.8f, 0f, 0f)), false), m_animationEvent = _event };
    }

    // SurvivalSpawner's spawn table: prefab, cost, unlock round, flyer.
    static Array Spawns(params object[] _rows)
    {
        // The element type is only known after the first Nested call, so the array is made on row
        // 0. With fewer than four arguments the loop never runs and null is returned. Row i starts
        // at argument i × 4; with 12 arguments, row 2 starts at argument 8, FlyerPrefab.
        Array spawns = null;
        for (int i = 0; i < _rows.Length / 4; i++)
        {
            Array one = Nested(typeof(SurvivalSpawner), "EnemySpawn", "m_prefab", _rows[i * 4], "m_cost", _rows[i * 4 + 1],
                "m_roundUnlock", _rows[i * 4 + 2], "m_isFlyer", _rows[i * 4 + 3]);
            spawns ??= Array.CreateInstance(one.GetType().GetElementType(), _rows.Length / 4);
            // Copies across the single element of each one-element array.
            spawns.SetValue(one.GetValue(0), i);
        }
        return spawns;
    }

    // A one-element array of a script's private serializable type, as the inspector's list holds it.
    static Array Nested(Type _owner, string _type, params object[] _fields)
    {
        // Passing only BindingFlags.NonPublic finds only non-public nested types. The fields are
        // looked up with GetField's default binding, so they must be public instance fields.
        Type type = _owner.GetNestedType(_type, BindingFlags.NonPublic);
        object entry = Activator.CreateInstance(type);
        // _fields alternate a name and a value. Each value must be assignable to that field's
        // type, such as an int for m_cost.
        for (int i = 0; i < _fields.Length; i += 2) type.GetField((string)_fields[i]).SetValue(entry, _fields[i + 1]);
        // The array has the exact nested element type, so it can be assigned to a script field
        // that expects that array type.
        Array array = Array.CreateInstance(type, 1);
        array.SetValue(entry, 0);
        return array;
    }
}
