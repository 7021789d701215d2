// Plays the survival scene as a player would: walks, jumps, picks up and uses each weapon, rolls, pounds, swings,
// throws, drinks, pauses, leaves the shop, then dies to the bosses. The host also sends what the clips would send at
// their frames and the soul particles' collisions with the player, and prints what the game shows and logs.
using System;
using System.Collections.Generic;
using LootLocker.Requests;
using UnityEngine;
using Object = UnityEngine.Object;

public static class SurvivalDemo
{
    // The clips' events: state, clip length in frames (clips loop), frame of the event, message.
    static readonly (string, int, int, string)[] Clips =
    {
        ("Sword1", 13, 6, "SwordAttack"), ("Sword2", 16, 6, "SwordAttack"), ("Sword3", 24, 12, "SwordAttack"), ("SwordSpin", 18, 8, "SwordAttack"),
        ("Dagger1", 17, 6, "DaggerAttack"), ("Dagger2", 33, 10, "DaggerAttack"), ("Dagger3", 49, 20, "DaggerAttack"),
        ("BowAttack", 65, 36, "BowAttackDamage"), ("MagicAttack", 26, 8, "FireBlast"), ("MagicAttackGround", 48, 15, "CrystalRaiseAttack"),
        ("LowThrow", 25, 12, "Throw"), ("Throw", 45, 24, "Throw"), ("Stomp", 600, 0, "GroundPoundAir"), ("StompGround", 600, 0, "GroundPoundStomp"),
        ("MeleeAttack", 48, 6, "AttackFlash"), ("MeleeAttack", 48, 24, "Attack"), ("RangedAttack", 60, 6, "AttackFlash"),
        ("RangedAttack", 60, 30, "Attack"), ("AoEAttack", 72, 36, "Attack"), ("Attack", 60, 6, "AttackFlash"), ("Attack", 60, 30, "Attack"),
        ("ChargeAttack", 72, 12, "StartHitFrames"), ("ChargeAttack", 72, 60, "StopHitFrames"), ("ObjAttack", 90, 18, "BeamOn"),
        ("Strike", 60, 59, "DestroyObject"),
    };

    static SurvivalScene s;
    static readonly Dictionary<Animator, (string, int)> s_Playing = new Dictionary<Animator, (string, int)>();
    static readonly Dictionary<Enemy, string> s_Enemies = new Dictionary<Enemy, string>();
    static int s_SoulFrames;

    public static void Run()
    {
        Console.WriteLine("== Survival ==");
        s = SurvivalScene.Build();
        s_Playing.Clear();
        s_Enemies.Clear();
        // The menu scene left a logged-in session behind.
        LootLockerSDKManager.WhiteLabelSignUp("survivor@example.com", "secret", r => { });
        LootLockerSDKManager.WhiteLabelLoginAndStartSession("survivor@example.com", "secret", true,
            r => LootLockerLogin.PlayerID = r.SessionResponse.player_id.ToString());
        s.Game.RoundChanged.AddListener((r, t) => Say($"-- round {r} {t}: HUD round '{s.RoundText.text}', enemy health x{s.Scaling.GetHealthMultipler():0.00}, damage x{s.Scaling.GetDamageMultipler():0.00}"));
        s.Player.DamageTaken.AddListener(() => Say($"player hit: HUD {s.HealthText.text}, bar {s.HealthFill.fillAmount:0.00}, flash {s.HitFlash.alpha:0.0}"));
        Step(30);
        Say($"HUD: health {s.HealthText.text}, mana {s.ManaText.text}, gold {s.GoldText.text}, souls {s.SoulsText.text}, potions {s.PotionsText.text}, slot 1 {Name(1)}");

        WalkTo(3f);
        Say($"popup: {s.DroppedItemPopup.activeSelf} '{s.PopupTitle.text}'");
        Tap("Interact");
        Say($"picked up: slot 2 {Name(2)}, HUD slot 2 colour {s.Weapon2BG.color}");
        WalkTo(-3f);
        Tap("Interact");
        Say($"picked up: thrown {s.Inventory.GetThrownWeapon1().GetItemName()}, left on the ground: {s.DroppedBomb.GetItem().GetItemName()}");
        WalkTo(-5f);
        WalkTo(-8f);
        Tap("Interact");
        Say($"ground pound locked {s.GroundPound.IsLocked()}, swing locked {s.Swing.IsLocked()}");
        Tap("Jump");
        float peak = 0f;
        for (int i = 0; i < 50; i++) { Step(); peak = Mathf.Max(peak, s.PlayerObject.transform.position.y); }
        Say($"jump: peak y {peak:0.00}, landed at {s.PlayerObject.transform.position.y:0.00}");
        Pause();

        Fight("Attack1", 3, 12);
        Fight("Attack2", 5, 16);
        ThrowAt();
        Tap("Roll", 3);
        Say($"roll: immune {s.Player.IsImmune}, speed {s.Controller.GetCollider().GetVelocity().x:0.0}");
        Step(40);
        Brawl(1, "Attack1", "Attack2");

        WalkTo(13f);
        Tap("Interact");
        Say($"both slots full: weapon select {s.WeaponSelect.gameObject.activeSelf}, time scale {Time.timeScale}");
        Tap("Attack1", 5);
        Say($"chose slot 1: {Name(1)}, menu {s.WeaponSelect.gameObject.activeSelf}, time scale {Time.timeScale}, on the ground: {s.DroppedBow.GetItem().GetItemName()}");
        Fight("Attack1", 1, 70);
        foreach (SO_EquippedWeaponBase magic in new SO_EquippedWeaponBase[] { s.FireBlast, s.MagicBlast, s.CrystalRaise })
        {
            s.Inventory.PickupWeapon(magic, 2);
            Step(60);
            Fight("Attack2", 1, magic == s.MagicBlast ? 130 : 60);
            Say($"mana: HUD {s.ManaText.text}");
        }
        Tap("Interact", 0);
        Pound();
        Swing();
        Potion();
        Brawl(2, "Attack2", "Attack1");

        for (int i = 0; i < 600 && !s.ShopUI.activeSelf; i++) Step();
        string time = s.TimeText.text;
        Step(120);
        Say($"shop shown {s.ShopUI.activeSelf}, HUD time {time} -> {s.TimeText.text}");
        Pause();
        Host.TapKey(KeyCode.F);
        Step(2);
        Say($"F: shop shown {s.ShopUI.activeSelf}");
        s.Inventory.PickupWeapon(s.Sword, 1);
        for (int i = 0; i < 600 && !s.BossHealthBar.activeSelf; i++) Step();
        Say($"boss bar shown {s.BossHealthBar.activeSelf}, pool {s.BossHealth.GetHealth()}/{s.BossHealth.GetMaxHealth()}");
        Brawl(4, "Attack1", "Attack2");
        for (int i = 0; i < 60 * 120 && s.Player != null; i++) Step();
        Say($"game over shown {s.GameOverPanel.activeSelf}: '{s.RoundReached.text}', '{s.RoundRank.text}', '{s.SoulsCollected.text}', '{s.SoulsRank.text}'");
        Step(60 * 6);
        Say($"time scale {Time.timeScale}");
        Console.WriteLine($"[survival] script exceptions: {Host.Exceptions.Count}");
        foreach (Exception e in Host.Exceptions) Console.WriteLine(e);
    }

    static void Step(int _frames = 1)
    {
        for (int f = 0; f < _frames; f++)
        {
            Host.Step();
            foreach (Animator a in Object.FindObjectsOfType<Animator>())
            {
                string state = a.CurrentState;
                int t = s_Playing.TryGetValue(a, out var p) && p.Item1 == state ? p.Item2 + (Time.timeScale > 0 ? 1 : 0) : 0;
                if (p.Item1 == state && t == p.Item2) continue;
                s_Playing[a] = (state, t);
                foreach (var (clip, length, frame, message) in Clips)
                    if (clip == state && t % length == frame)
                    {
                        if (message == "DestroyObject") Host.SendAnimationEvent(a.gameObject, message);
                        else Host.SendAnimationEvent(a.gameObject, "SendAnimationEvent", message);
                    }
            }
            Watch();
        }
    }

    // Soul particles reach the player after half a second; spawns and deaths are printed.
    static void Watch()
    {
        ParticleSystem souls = s.SoulParticles.GetComponent<ParticleSystem>();
        if (souls.particleCount > 0 && s.Player != null && ++s_SoulFrames > 30)
        {
            int n = souls.particleCount;
            for (int i = 0; i < n; i++) Host.SendParticleCollision(s.SoulParticles, s.PlayerObject);
            souls.Clear();
            Say($"{n} souls collected: HUD souls {s.SoulsText.text}, mana {s.ManaText.text}");
        }
        if (souls.particleCount == 0) s_SoulFrames = 0;
        foreach (Enemy e in Object.FindObjectsOfType<Enemy>())
            if (!s_Enemies.ContainsKey(e) && !e.name.StartsWith("Crystal")) { s_Enemies[e] = e.name.Replace("(Clone)", ""); Say($"spawned {s_Enemies[e]} at {e.transform.position}, health {e.GetHealth()}"); }
        foreach (Enemy e in new List<Enemy>(s_Enemies.Keys))
            if (e == null) { Say($"{s_Enemies[e]} died: HUD gold {s.GoldText.text}, drops on the ground {Object.FindObjectsOfType<DroppedItem>().Length}"); s_Enemies.Remove(e); }
    }

    static void Say(string _text) { Console.WriteLine($"[{Time.time,6:0.00}] {_text}"); }

    static string Name(int _slot)
    {
        SO_EquippedWeaponBase w = _slot == 1 ? s.Inventory.GetEquippedWeapon1() : s.Inventory.GetEquippedWeapon2();
        return w == null ? "-" : $"{w.GetItemName()} ({w.GetItemRarity()})";
    }

    static float X => s.PlayerObject.transform.position.x;

    static void Tap(string _button, int _after = 1) { Host.PressButton(_button); Step(2); Host.ReleaseButton(_button); Step(_after); }

    static void WalkTo(float _x)
    {
        for (int i = 0; i < 240 && s.Player != null && Mathf.Abs(_x - X) > 0.4f; i++) { Host.SetAxis("Horizontal", Mathf.Sign(_x - X)); Step(); }
        Host.SetAxis("Horizontal", 0f);
        Step(3);
    }

    static Enemy Nearest()
    {
        Enemy best = null;
        foreach (Enemy e in Object.FindObjectsOfType<Enemy>())
            if (best == null || Mathf.Abs(e.transform.position.x - X) < Mathf.Abs(best.transform.position.x - X)) best = e;
        return best;
    }

    // Walks up to the nearest enemy, faces it and presses the weapon's button.
    static void Fight(string _button, int _presses, int _gap)
    {
        Enemy e = Nearest();
        if (e == null || s.Player == null) { Step(_gap); return; }
        float side = Mathf.Sign(e.transform.position.x - X);
        if (Mathf.Abs(e.transform.position.x - X) > 1.5f) WalkTo(e.transform.position.x - side * 1.2f);
        Host.SetAxis("Horizontal", side);
        Step();
        Host.SetAxis("Horizontal", 0f);
        int before = e.GetHealth();
        string name = s_Enemies.GetValueOrDefault(e, e.name);
        SO_EquippedWeaponBase w = _button == "Attack1" ? s.Inventory.GetEquippedWeapon1() : s.Inventory.GetEquippedWeapon2();
        for (int i = 0; i < _presses; i++) Tap(_button, _gap);
        Say($"{w.GetItemName()} x{_presses}: {name} health {before} -> {(e == null ? "dead" : e.GetHealth().ToString())}");
    }

    static void Brawl(int _round, params string[] _buttons)
    {
        for (int i = 0; i < 40 && s.Player != null && (Nearest() != null || s.Game.GetCurrentRound() <= _round); i++)
        {
            Fight(_buttons[i % _buttons.Length], 3, 14);
            if (s.Player != null && s.Player.GetHealth() < 50) Potion();
        }
    }

    static void ThrowAt()
    {
        Tap("Throw", 60);
        Say($"thrown {s.Inventory.GetThrownWeapon1().GetItemName()}: cooldown fill {s.ThrowCooldownFill.fillAmount:0.00}");
    }

    static void Potion()
    {
        Tap("HealthPotion", 3);
        Say($"potion: HUD {s.HealthText.text}, potions {s.PotionsText.text}");
    }

    static void Pause()
    {
        Host.TapKey(KeyCode.Escape);
        Step();
        Say($"Escape: pause menu {s.PauseMenu.activeSelf}, time scale {Time.timeScale}, audio paused {AudioListener.pause}, cursor {Cursor.visible}");
        s.InspectButtons[1].onClick.Invoke();
        s.BuyButtons[0].onClick.Invoke();
        Say($"inspect slot 2: '{Host.Get<TMPro.TextMeshProUGUI>(Host.Get<WeaponInspector>(s.PauseInventory, "m_weaponInspector"), "m_itemTitle").text}'; buy Slide with {s.Inventory.Souls} souls: buy button shown {s.BuyButtons[0].gameObject.activeSelf}");
        Host.TapKey(KeyCode.Escape);
        Step();
        Say($"Escape: pause menu {s.PauseMenu.activeSelf}, time scale {Time.timeScale}, audio paused {AudioListener.pause}");
    }

    // On the breakable slab: jump, then Jump again with Move held down.
    static void Pound()
    {
        WalkTo(8f);
        Tap("Jump", 8);
        Host.SetAxis("Vertical", -1f);
        Tap("Jump", 3);
        Say($"ground pound: module {s.Abilities.GetCurrentModule()?.GetName()}");
        Step(40);
        Host.SetAxis("Vertical", 0f);
        Say($"landed at y {s.PlayerObject.transform.position.y:0.00}, breakable floor left {s.BreakableFloor != null}, camera shaking {!s.MainCamera.GetComponent<Camera>().enabled}");
    }

    static void Swing()
    {
        Tap("Jump", 8);
        Host.PressButton("Swing");
        Step(3);
        Say($"swing: module {s.Abilities.GetCurrentModule()?.GetName()}, at {s.PlayerObject.transform.position}");
        Step(20);
        Host.ReleaseButton("Swing");
        Step(30);
        Say($"swing released at {s.PlayerObject.transform.position}");
    }
}
