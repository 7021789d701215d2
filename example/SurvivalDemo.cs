// Plays the survival scene as a player would, sends what the clips would send at their frames and the soul particles'
// collisions with the player, and prints what the game shows and logs.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the scene through Host, one frame at a time. Every wait goes through Step, which advances
/// the game, fires the clip events and then runs Watch. The static fields below hold state across
/// frames.
/// </summary>
public static class SurvivalDemo
{
    // The clips' events, state:length in frames (clips loop):frame:message ("DestroyObject" calls that method).
    static readonly string[][] Clips = Array.ConvertAll(("Run:20:10:Footstep Sword1:13:6:SwordAttack Sword2:16:6:SwordAttack Sword3:24:12:SwordAttack SwordSpin:18:8:SwordAttack " +
        "Dagger1:17:6:DaggerAttack Dagger2:33:10:DaggerAttack Dagger3:49:20:DaggerAttack " +
        "BowAttack:65:20:BowAttackDamage MagicAttack:26:8:FireBlast MagicAttackGround:48:15:CrystalRaiseAttack " +
        "LowThrow:25:12:Throw Throw:45:24:Throw Stomp:600:0:GroundPoundAir StompGround:600:0:GroundPoundStomp " +
        "MeleeAttack:48:6:AttackFlash MeleeAttack:48:24:Attack RangedAttack:60:6:AttackFlash " +
        "RangedAttack:60:30:Attack AoEAttack:72:36:Attack Attack:60:6:AttackFlash Attack:60:30:Attack Getup:60:30:Attack " +
        "ChargeAttack:72:12:StartHitFrames ChargeAttack:72:60:StopHitFrames ObjAttack:90:18:BeamOn " +
        "Strike:60:59:DestroyObject").Split(' '), c => c.Split(':'));

    /// <summary>
    /// Set in Run; every helper reads it, so none may run before Build.
    /// </summary>
    static SurvivalScene s;
    /// <summary>
    /// For each animator, its last seen state and the number of frames spent in it (0 on entry).
    /// </summary>
    static readonly Dictionary<Animator, (string, int)> s_Playing = new Dictionary<Animator, (string, int)>();
    /// <summary>
    /// Enemies already announced, with names stripped of "(Clone)". The stored name lets a death be
    /// reported after the object is gone.
    /// </summary>
    static readonly Dictionary<Enemy, string> s_Enemies = new Dictionary<Enemy, string>();
    /// <summary>
    /// Counts consecutive frames with live soul particles.
    /// </summary>
    static int s_SoulFrames;
    /// <summary>
    /// Last printed health text, so Watch prints changes only.
    /// </summary>
    static string s_Health;

    public static void Run()
    {
        Console.WriteLine("== Survival ==");
        // The menu refused the wallet's login, so no session comes along and the game-over submission fails.
        s = SurvivalScene.Build(true);
        // Static state outlives an earlier Run; stale animators or enemies would skew frame counts
        // and announcements.
        s_Playing.Clear(); s_Enemies.Clear(); s_Health = null;
        s.Game.RoundChanged.AddListener((r, t) => Say($"-- round {r} {t}: HUD round '{s.RoundText.text}', enemy health x{s.Scaling.GetHealthMultipler():0.00}"));
        Step(30);
        Say($"HUD: mana {s.ManaText.text}, gold {s.GoldText.text}, souls {s.SoulsText.text}, potions {s.PotionsText.text}, {Slots()}");
        WalkTo(3f);
        Say($"popup {s.DroppedItemPopup.activeSelf}: '{s.PopupTitle.text}'");
        Tap("Interact");
        Say($"Interact: {Slots()}, HUD slot 2 colour {s.Weapon2BG.color}");
        WalkTo(-3f);
        Tap("Interact");
        Say($"Interact: thrown {s.Inventory.GetThrownWeapon1().GetItemName()}, on the ground {s.DroppedBomb.GetItem().GetItemName()}");
        WalkTo(-8f);
        Tap("Interact");
        Say($"unlock trigger, swing unlock item: ground pound locked {s.GroundPound.IsLocked()}, swing locked {s.Swing.IsLocked()}");
        // A Tap takes 2 + _after frames, so y is read 22 frames after the press.
        Tap("Jump", 20);
        Say($"jump: y {Pos.y:0.00}");
        Step(40);
        Pause(0, false);

        Fight("Attack1", 3, 8);
        Fight("Attack2", 5, 10);
        Fight("Throw", 1, 50);
        Tap("Roll", 3);
        Say($"roll: locked {s.Roll.IsLocked()}, immune {s.Player.IsImmune}, speed {s.Controller.GetCollider().GetVelocity().x:0.0}");
        WalkTo(13f);
        Tap("Interact");
        Say($"slots full: weapon select {s.WeaponSelect.gameObject.activeSelf}, time scale {Time.timeScale}");
        Tap("Attack1", 5);
        Say($"Attack1: {Slots()}, time scale {Time.timeScale}, on the ground {s.DroppedBow.GetItem().GetItemName()}");
        Fight("Attack1", 1, 70);
        // Each magic weapon goes into slot 2 and is fired once with its own wait, then mana is
        // printed.
        foreach (var (magic, gap) in new (SO_EquippedWeaponBase, int)[] { (s.FireBlast, 40), (s.MagicBlast, 130), (s.CrystalRaise, 60) })
        {
            s.Inventory.PickupWeapon(magic, 2);
            Fight("Attack2", 1, gap);
            Say($"HUD mana {s.ManaText.text}, bar {s.ManaFill.fillAmount:0.00}");
        }
        Brawl(() => !s.ShopUI.activeSelf);

        // Kept so the print shows whether the clock moved during the 120 frames.
        string time = s.TimeText.text;
        Step(120);
        Say($"shop {s.ShopUI.activeSelf}, HUD time {time} -> {s.TimeText.text}, shop music {Host.Get<AudioSource>(s.Music, "m_shopMusic").volume:0.00}");
        // The button is clicked directly through onClick, not through input.
        s.ShopButtons[1].onClick.Invoke();
        Say($"{s.ShopButtons[1].name}: HUD gold {s.GoldText.text}, souls {s.SoulsText.text}, {Slots()}");
        // On the breakable slab: jump, Jump again with Move down; then a swing from the air.
        WalkTo(8f);
        Tap("Jump", 8);
        Host.SetAxis("Vertical", -1f);
        Tap("Jump", 1);
        Say($"ground pound: module {s.Abilities.GetCurrentModule()?.GetName()}");
        // Waits up to 90 frames for the slab to be destroyed and the player to land; a disabled
        // main camera is then read as shaking.
        Until(() => s.BreakableFloor == null && s.Controller.GetCollider().IsGrounded(), 90);
        Step(2);
        Say($"slam at y {Pos.y:0.00}: floor broken {s.BreakableFloor == null}, shaking {!s.MainCamera.GetComponent<Camera>().enabled}");
        // Released so later walking isn't done with Move down held.
        Host.SetAxis("Vertical", 0f);
        Step(40);
        Tap("Jump", 8);
        // Swing stays held for 20 frames (3 + 17) before release.
        Host.PressButton("Swing");
        Step(3);
        Say($"swing: module {s.Abilities.GetCurrentModule()?.GetName()} at {Pos}");
        Step(17);
        Host.ReleaseButton("Swing");
        Step(30);
        Pause(1, true);
        Host.TapKey(KeyCode.F);
        Step(2);
        Say($"F: shop shown {s.ShopUI.activeSelf}");

        // Until defaults to 1800 frames.
        Until(() => s.BossHealthBar.activeSelf);
        Say($"boss bar {s.BossHealthBar.activeSelf}, pool {s.BossHealth.GetHealth()}/{s.BossHealth.GetMaxHealth()}");
        // Runs until the player is gone, since the predicate never ends it.
        Brawl(() => true);
        Say($"player died, pool {s.BossHealth.GetHealth()}; game over {s.GameOverPanel.activeSelf}, scores submitted {LootLocker.Requests.LootLockerSDKManager.CheckInitialized()}: '{s.RoundReached.text}', '{s.RoundRank.text}', '{s.SoulsCollected.text}', '{s.SoulsRank.text}'");
        Step(60 * 6);
        Say($"time scale {Time.timeScale}");
        Console.WriteLine($"[survival] script exceptions: {Host.Exceptions.Count}");
        foreach (Exception e in Host.Exceptions) Console.WriteLine(e);
    }

    /// <summary>
    /// For example, on entering Sword1, t is 0, and SwordAttack fires at t = 6, 19, 32…
    /// </summary>
    static void Step(int _frames = 1)
    {
        for (int f = 0; f < _frames; f++)
        {
            Host.Step();
            foreach (Animator a in Object.FindObjectsOfType<Animator>())
            {
                string state = a.CurrentState;
                bool same = s_Playing.TryGetValue(a, out var p) && p.Item1 == state;
                // While time is frozen, counts don't advance, but a state change still resets t to
                // 0.
                if (same && Time.timeScale == 0) continue;
                int t = same ? p.Item2 + 1 : 0;
                s_Playing[a] = (state, t);
                foreach (string[] c in Clips)
                    if (c[0] == state && t % int.Parse(c[1]) == int.Parse(c[2]))
                    {
                        // DestroyObject is sent as the message itself; the others go through
                        // SendAnimationEvent with the name as argument.
                        if (c[3] == "DestroyObject") Host.SendAnimationEvent(a.gameObject, c[3]);
                        else Host.SendAnimationEvent(a.gameObject, "SendAnimationEvent", c[3]);
                    }
            }
            Watch();
        }
    }

    // Souls reach the player 0.5 s after they were emitted; prints the spawner's enemies and the health.
    static void Watch()
    {
        ParticleSystem souls = s.SoulParticles.GetComponent<ParticleSystem>();
        // After 31 straight frames with particles, the count passes 30 and the souls are
        // delivered.
        s_SoulFrames = souls.particleCount == 0 ? 0 : s_SoulFrames + 1;
        if (s_SoulFrames > 30 && s.Player != null)
        {
            int n = souls.particleCount;
            // Sends one collision per live particle, then clears them so none is counted twice.
            // The count drops back to 0 on the next frame.
            for (int i = 0; i < n; i++) Host.SendParticleCollision(s.SoulParticles, s.PlayerObject);
            souls.Clear();
            Say($"{n} souls collected: HUD souls {s.SoulsText.text}, mana {s.ManaText.text}");
        }
        // Checked only on every 60th frame, so a change that reverts in between is never printed.
        if (s.HealthText.text != s_Health && Time.frameCount % 60 == 0)
        {
            s_Health = s.HealthText.text;
            Say($"HUD health {s_Health}, bar {s.HealthFill.fillAmount:0.00}, hit flash {s.HitFlash.alpha:0.00}");
        }
        // Only enemies whose grandparent is the spawner are announced, each once.
        foreach (Enemy e in Object.FindObjectsOfType<Enemy>())
            if (!s_Enemies.ContainsKey(e) && e.transform.parent?.parent == s.Spawner.transform)
                Say($"spawned {s_Enemies[e] = e.name.Replace("(Clone)", "")} at {e.transform.position}, health {e.GetHealth()}");
        // Iterates a copy, since Remove during enumeration of Keys would throw. Unity's equality
        // makes destroyed enemies compare null.
        foreach (Enemy e in new List<Enemy>(s_Enemies.Keys))
            if (e == null && s_Enemies.Remove(e, out string name)) Say($"{name} died: HUD gold {s.GoldText.text}");
    }

    /// <summary>
    /// Time is padded to 6 characters, so 3.5 prints as "[  3.50]".
    /// </summary>
    static void Say(string _text) { Console.WriteLine($"[{Time.time,6:0.00}] {_text}"); }

    static string Slots() => $"slots {s.Inventory.GetEquippedWeapon1()?.GetItemName()} / {s.Inventory.GetEquippedWeapon2()?.GetItemName()}";

    static Vector3 Pos => s.PlayerObject.transform.position;
    static float X => Pos.x;

    static void Tap(string _button, int _after = 1) { Host.PressButton(_button); Step(2); Host.ReleaseButton(_button); Step(_after); }

    /// <summary>
    /// Checks before each step and returns on success or after _frames steps, with no timeout
    /// signal.
    /// </summary>
    static void Until(Func<bool> _done, int _frames = 60 * 30)
    {
        for (int i = 0; i < _frames && !_done(); i++) Step();
    }

    // Runs until it stands at _x (braking 1.5 before); _to follows a moving target.
    static void WalkTo(float _x, Func<float> _to = null)
    {
        for (int i = 0; i < 300 && s.Player != null; i++)
        {
            float dx = (_to != null ? _to() : _x) - X, v = Mathf.Abs(s.Controller.GetCollider().GetVelocity().x);
            if (Mathf.Abs(dx) < (_to != null ? 2f : 0.4f) && v < 1f) break;
            Host.SetAxis("Horizontal", Mathf.Abs(dx) > 1.5f || v < 2f ? Mathf.Sign(dx) : 0f);
            Step();
        }
        Host.SetAxis("Horizontal", 0f);
    }

    // The nearest enemy within reach of the ground.
    static Enemy Target()
    {
        Enemy best = null;
        foreach (Enemy e in Object.FindObjectsOfType<Enemy>())
            if (e.transform.position.y < 3.5f && (best == null || Mathf.Abs(e.transform.position.x - X) < Mathf.Abs(best.transform.position.x - X))) best = e;
        return best;
    }

    // Waits for an enemy in reach (not in the shop), runs up to it, faces it, presses the button; _quiet: hits only.
    static void Fight(string _button, int _presses, int _gap, bool _quiet = false)
    {
        Enemy e = null;
        for (int i = 0; i < 5 && e == null; i++)
        {
            Until(() => Target() != null || s.ShopUI.activeSelf || s.Player == null);
            if ((e = Target()) == null || s.Player == null) return;
            // Once e is destroyed, it follows the player's own x, so the walk ends at once.
            WalkTo(0f, () => e != null ? e.transform.position.x : X);
        }
        if (e == null || s.Player == null) return;
        // A 2-frame nudge toward the enemy turns the player to face it.
        Host.SetAxis("Horizontal", Mathf.Sign(e.transform.position.x - X));
        Step(2);
        Host.SetAxis("Horizontal", 0f);
        int before = e.GetHealth();
        string name = s_Enemies.GetValueOrDefault(e, e.name);
        // Attack1 uses slot 1, Attack2 slot 2, and anything else the thrown weapon.
        SO_WeaponBase w = _button == "Attack1" ? s.Inventory.GetEquippedWeapon1() : _button == "Attack2" ? s.Inventory.GetEquippedWeapon2() : s.Inventory.GetThrownWeapon1();
        for (int i = 0; i < _presses; i++) Tap(_button, _gap);
        // In quiet mode, only a kill or a change in health is printed.
        if (!_quiet || e == null || e.GetHealth() != before)
            Say($"{w.GetItemName()} x{_presses}: {name} health {before} -> {(e == null ? "dead" : e.GetHealth().ToString())}" + (_button == "Throw" ? $", HUD throw fill {s.ThrowCooldownFill.fillAmount:0.00}" : ""));
    }

    /// <summary>
    /// Alternates the weapons with 3 presses and 14-frame gaps. Fight returns when the shop opens,
    /// so the predicate is checked again.
    /// </summary>
    static void Brawl(Func<bool> _while)
    {
        for (int i = 0; s.Player != null && _while(); i++)
        {
            Fight(i % 2 == 0 ? "Attack1" : "Attack2", 3, 14, true);
            // Drinks a potion when health is below 50 and one is left.
            if (s.Player != null && s.Player.GetHealth() < 50 && s.Inventory.HealthPotions > 0)
            {
                Tap("HealthPotion", 3);
                Say($"potion: HUD {s.HealthText.text}, potions {s.PotionsText.text}");
            }
        }
    }

    // Escape, then clicks: inspect slot 2, buy an ability, maybe switch weapons.
    static void Pause(int _ability, bool _switch)
    {
        // The clicks happen between two Escape taps, with the menu open; _ability indexes
        // BuyButtons.
        Escape();
        s.InspectButtons[1].onClick.Invoke();
        s.BuyButtons[_ability].onClick.Invoke();
        if (_switch) s.SwitchButton.onClick.Invoke();
        Say($"inspect 2: '{s.InspectorTitle.text}', {s.BuyButtons[_ability].name} with {s.Inventory.Souls} souls: button {s.BuyButtons[_ability].gameObject.activeSelf}, {Slots()}");
        Escape();
    }

    static void Escape()
    {
        // Waits one frame so the pause state is set before it is printed.
        Host.TapKey(KeyCode.Escape);
        Step();
        Say($"Escape: pause menu {s.PauseMenu.activeSelf}, time scale {Time.timeScale}, audio paused {AudioListener.pause}, cursor {Cursor.visible}");
    }
}
