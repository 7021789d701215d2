// Player jobs 8-20 through SurvivalScene.Build(), driven as the host: axes, buttons, frames, animation events.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace GameTests
{
    /// <summary>
    /// Each test builds its own scene through Scene() and then acts as the player. It sets input
    /// axes, presses buttons for whole frames and fires animation events by hand. It then reads the
    /// player's position, collider velocity and sprite state to check the result.
    /// </summary>
    public class PlayerTests
    {
        /// <summary>
        /// Set by Scene(). Every helper and property below reads through it, so each test calls
        /// Scene() before anything else.
        /// </summary>
        SurvivalScene s;
        /// <summary>
        /// One frame at 60 steps per second, used to turn counted frames into seconds: 18 frames ×
        /// Frame = 0.3 s.
        /// </summary>
        const float Frame = 1f / 60f;

        // The scene without its rounds (no spawns): only the test's enemies.
        void Scene()
        {
            s = SurvivalScene.Build();
            // Called before the first Step, so no frame ever runs the round coroutines and no
            // enemy appears unless a test places one.
            s.Game.StopAllCoroutines();
            // Three frames let the freshly built scene run its start-up before a test reads input
            // or position.
            Host.Step(3);
        }

        /// <summary>
        /// These properties read live values on each access, so an assert sees the state after the
        /// latest Step.
        /// </summary>
        Vector3 Pos => s.PlayerObject.transform.position;
        Vector2 Vel => s.Controller.GetCollider().GetVelocity();
        string State => s.Controller.GetCurrentSpriteState();
        bool Grounded => s.Controller.GetCollider().IsGrounded();

        /// <summary>
        /// A tap costs three frames: two with the button held, one after release. Tests that count
        /// frames from a press add 2 for the held frames, as in 2 + Until(...).
        /// </summary>
        void Tap(string _button) { Host.PressButton(_button); Host.Step(2); Host.ReleaseButton(_button); Host.Step(); }
        /// <summary>
        /// Delivers the named message to the sprite object the way an animator keyframe would. This
        /// lets a test land a hit frame at once instead of waiting for the clip to reach it.
        /// </summary>
        void Event(string _message) => Host.SendAnimationEvent(s.SpriteObject, "SendAnimationEvent", _message);

        /// <summary>
        /// Returns the first Transform whose name matches exactly, or null if none does.
        /// FindObjectsOfType only finds active objects, and the order among equal names is
        /// unspecified.
        /// </summary>
        static GameObject Named(string _name) => Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == _name)?.gameObject;
        /// <summary>
        /// First throws if no child component has that name. GetComponentsInChildren also searches
        /// the root itself.
        /// </summary>
        static T Child<T>(GameObject _root, string _name) where T : Component => _root.GetComponentsInChildren<T>().First(c => c.name == _name);

        // Frames until the condition holds (or the limit).
        int Until(Func<bool> _condition, int _limit = 300)
        {
            int f = 0;
            while (!_condition() && f < _limit) { Host.Step(); f++; }
            return f;
        }

        // A melee enemy held still (its AI locked) at the given place.
        Enemy Foe(float _x, float _y = 1f, int _health = 30)
        {
            // LockMovement(true) keeps the enemy where it was placed, so distances such as 1.2 in
            // front of the player stay fixed for the hit checks.
            GameObject go = Object.Instantiate(s.MeleePrefab, new Vector3(_x, _y, 0f), Quaternion.identity);
            go.GetComponent<EnemyAIControllerBase>().LockMovement(true);
            Enemy e = go.GetComponent<Enemy>();
            // Both maximum and current health are written so the enemy starts full at _health.
            // Asserts then count down from it, e.g. 30 − 10 = 20 after one sword hit.
            Host.Set(e, "m_MaxHealth", _health);
            Host.Set(e, "m_Health", _health);
            return e;
        }

        // Presses the button, then again a few frames into each attack, and lists the attacks that ran.
        string[] Chain(string _button, int _presses)
        {
            // Records the state reached by each press. Each later press comes three frames into
            // the current attack and waits up to 300 frames for the state to change. If it never
            // changes, the same state is recorded again.
            var states = new System.Collections.Generic.List<string>();
            Tap(_button);
            states.Add(State);
            for (int i = 1; i < _presses; i++)
            {
                string before = State;
                Host.Step(3);
                Tap(_button);
                Until(() => State != before);
                states.Add(State);
            }
            return states.ToArray();
        }

        [Fact]
        public void Job08_Movement_WalkFaceStopJumpLand()
        {
            Scene();
            // After 15 frames of full left input the player must move faster than 10 left and be
            // past x −2. A negative sprite x scale means facing left.
            Host.SetAxis("Horizontal", -1f);
            Host.Step(15);
            Assert.True(Vel.x < -10f && Pos.x < -2f, $"walked to {Pos} at {Vel}");
            Assert.True(s.SpriteObject.transform.localScale.x < 0f);
            Assert.Equal("Run", s.PlayerAnimator.CurrentState);
            Host.SetAxis("Horizontal", 0f);
            Host.Step(15);
            // Releasing the axis stops horizontal speed exactly at zero after 15 frames, yet the
            // sprite keeps facing left.
            Assert.Equal(0f, Vel.x);
            Assert.True(s.SpriteObject.transform.localScale.x < 0f);
            float x = Pos.x, peak = 0f;
            Tap("Jump");
            Assert.False(Grounded);
            // Tracks the highest y on every frame until landing. Starting from rest at y 1, the
            // peak must be 3.1–3.4.
            Until(() => { peak = Mathf.Max(peak, Pos.y); return Grounded; });
            Assert.InRange(peak, 3.1f, 3.4f);
            Host.Step(2);
            Assert.Equal(1f, Pos.y, 2);
            // The jump started from a standstill, so landing x must match the take-off x to three
            // decimals.
            Assert.Equal(x, Pos.x, 3);
            Assert.Equal("Idle", s.PlayerAnimator.CurrentState);
            // Host.Exceptions collects exceptions raised during the run; an empty list means no
            // frame threw.
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Jump_PressInTheAir_JumpsOnLandingOnlyWithin015s()
        {
            Scene();
            Tap("Jump");
            // The second press comes at the top of the arc, where falling begins, far from
            // landing. The 10 frames after touchdown show it was dropped: the player rests at y 1.
            Until(() => Vel.y < 0f);
            Tap("Jump");
            Until(() => Grounded);
            Host.Step(10);
            Assert.Equal(1f, Pos.y, 2);
            Tap("Jump");
            // This press comes when the player is already falling and below y 1.8, close to the
            // ground. It is remembered, so 5 frames after landing the player is above 1.5 and
            // rising again.
            Until(() => Vel.y < 0f && Pos.y < 1.8f);
            Tap("Jump");
            Until(() => Grounded);
            Host.Step(5);
            Assert.True(Pos.y > 1.5f && Vel.y > 0f, $"no second jump: {Pos} {Vel}");
        }

        [Fact]
        public void Job09_Sword_ComboSpinHitAndSlashColour()
        {
            Scene();
            Enemy e = Foe(1.2f);
            // Four presses run Sword1, Sword2, Sword3 and then wrap back to Sword1.
            Assert.Equal(new[] { "Sword1", "Sword2", "Sword3", "Sword1" }, Chain("Attack1", 4));
            Event("SwordAttack");
            // The enemy at 1.2 in front loses 10 health to one hit event: 30 → 20.
            Assert.Equal(20, e.GetHealth());
            ParticleSystem slash = Child<ParticleSystem>(s.SpriteObject, "SwordAttack Slash");
            // The slash particles take the sword's effect colour and emit exactly one particle per
            // hit.
            Assert.Equal(s.Sword.GetEffectColor(), slash.main.startColor.color);
            Assert.Equal(1, slash.particleCount);
            Until(() => State == "Idle");
            int health = e.GetHealth();
            // The same event fired while idle does no damage, so hits only count during a swing.
            Event("SwordAttack");
            Assert.Equal(health, e.GetHealth());

            // Six frames of running right before the press turn the attack into SwordSpin, with
            // forward speed between 8.5 and 10.
            Host.SetAxis("Horizontal", 1f);
            Host.Step(6);
            Tap("Attack1");
            Assert.Equal("SwordSpin", State);
            Assert.InRange(Vel.x, 8.5f, 10f);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Sword_QueuedPressChainsInTheLastWindow_OnePressOneSwing()
        {
            Scene();
            Tap("Attack1");
            // The first swing lunges the player forward at a speed between 2 and 5.
            Assert.InRange(Vel.x, 2f, 5f);
            // Time.time is read after the tap, so two frames are taken off to measure from the
            // press.
            float start = Time.time - 2 * Frame;
            Until(() => State != "Sword1");
            // With no further press, Sword1 returns to Idle after 0.21–0.25 s.
            Assert.Equal("Idle", State);
            Assert.InRange(Time.time - start, 0.21f, 0.25f);
            Host.Step(5);
            Tap("Attack1");
            start = Time.time - 2 * Frame;
            // The second press lands early in Sword1. It is held back rather than chaining at
            // once, and Sword2 starts 0.16–0.2 s after the first press, which is earlier than a
            // lone swing's end.
            Tap("Attack1");
            Until(() => State != "Sword1");
            Assert.Equal("Sword2", State);
            Assert.InRange(Time.time - start, 0.16f, 0.2f);
        }

        [Fact]
        public void Sword_AutoAimTurnsToANearEnemyBehind()
        {
            Scene();
            // An enemy 1.5 behind the player is within auto-aim reach. One frame after the swing
            // starts, the sprite faces left and the hit lands on it.
            Enemy e = Foe(-1.5f);
            Tap("Attack1");
            Host.Step();
            Assert.True(s.SpriteObject.transform.localScale.x < 0f);
            Event("SwordAttack");
            Assert.Equal(20, e.GetHealth());
        }

        [Fact]
        public void WeaponSpeedMultiplier_ShortensTheSwingAndSpeedsTheAnimator()
        {
            Scene();
            Tap("Attack1");
            // Frame count of one common sword swing, measured from release of the tap.
            int common = Until(() => State == "Idle");
            s.Inventory.PickupWeapon(s.LegendarySword, 1);
            Host.Step(5);
            Tap("Attack1");
            // During the legendary sword's swing the animator runs at 1.25.
            Assert.Equal(1.25f, s.PlayerAnimator.speed);
            int legendary = Until(() => State == "Idle");
            // Adding the two held frames back, the legendary swing should take 1/1.25 as many
            // frames, give or take 1.5. Example: a common swing of 15 frames in all gives 12 ±
            // 1.5.
            Assert.InRange(legendary + 2, (common + 2) / 1.25f - 1.5f, (common + 2) / 1.25f + 1.5f);
            Host.Step();
            // One frame after the swing ends the animator speed is back to 1.
            Assert.Equal(1f, s.PlayerAnimator.speed);
        }

        [Fact]
        public void Job10_Dagger_FiveStepComboAndHit()
        {
            Scene();
            Enemy e = Foe(1.2f);
            s.Inventory.PickupWeapon(s.Dagger, 2);
            Host.Step();
            // Six presses with the dagger give Dagger1, Dagger2, Dagger1, Dagger2, Dagger3 and
            // then Dagger1.
            Assert.Equal(new[] { "Dagger1", "Dagger2", "Dagger1", "Dagger2", "Dagger3", "Dagger1" }, Chain("Attack2", 6));
            // The sword's hit event does nothing while the dagger attacks; only DaggerAttack deals
            // damage, 6 per hit (30 → 24).
            Event("SwordAttack");
            Assert.Equal(30, e.GetHealth());
            Event("DaggerAttack");
            Assert.Equal(24, e.GetHealth());
            Assert.Empty(Host.Exceptions);
        }

        // The second swing's chain threshold is 0.05 s scaled, not 1 s: a press early in it waits.
        [Fact]
        public void Dagger_PressEarlyInSecondSwing_ChainsOnlyNearItsEnd()
        {
            Scene();
            s.Inventory.PickupWeapon(s.Dagger, 2);
            Host.Step();
            Tap("Attack2");
            Host.Step(2);
            Tap("Attack2");
            Until(() => State == "Dagger2");
            Tap("Attack2");
            // The two held frames of the third tap are added so the count starts at that press.
            // The asserted range, 0.3–0.37 s, is 18 to 22 frames.
            int frames = 2 + Until(() => State != "Dagger2");
            Assert.Equal("Dagger1", State);
            Assert.InRange(frames * Frame, 0.3f, 0.37f);
        }

        [Fact]
        public void Job11_Bow_MultishotArrowsHitWithTheWeaponsEffects()
        {
            Scene();
            // 100 health keeps the enemy alive through the arrow hits. The listener keeps the last
            // AttackEffects it received.
            Enemy e = Foe(4f, 1f, 100);
            AttackEffects hit = null;
            e.OnAttackReceived.AddListener(a => hit = a);
            s.Inventory.PickupWeapon(s.MultishotBow, 2);
            Host.Step();
            Tap("Attack2");
            Assert.Equal("BowAttack", State);
            // The bow clip starts but no arrow exists until the BowAttackDamage event, which
            // creates three.
            Assert.Empty(Object.FindObjectsOfType<Arrow>());
            Event("BowAttackDamage");
            Assert.Equal(3, Object.FindObjectsOfType<Arrow>().Length);
            Host.Step(20);
            // After 20 frames the enemy has lost 20 health and one arrow remains in the scene. The
            // recorded hit carries a single SLOW effect from the multishot bow.
            Assert.Equal(80, e.GetHealth());
            Assert.Single(Object.FindObjectsOfType<Arrow>());
            Assert.Equal(WeaponEffects.SLOW, hit.m_attackEffects.Single().BaseEffect);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Bow_ArrowStopsInTheLevelAndGoesAfter3s()
        {
            Scene();
            s.Inventory.PickupWeapon(s.Bow, 2);
            Host.Step();
            Tap("Attack2");
            Event("BowAttackDamage");
            Arrow arrow = Object.FindObjectOfType<Arrow>();
            // The arrow loses its Rigidbody once it stops in the level. The loop waits up to 120
            // frames for that.
            Until(() => arrow.GetComponent<Rigidbody>() == null, 120);
            Vector3 at = arrow.transform.position;
            Host.StepSeconds(2.8f);
            // Unity's == treats a destroyed object as null, so these two checks tell apart "still
            // there at 2.8 s" and "gone by 3.1 s".
            Assert.True(arrow != null);
            Assert.Equal(at, arrow.transform.position);
            Assert.InRange(at.y, -0.5f, 0.5f);
            Host.StepSeconds(0.3f);
            Assert.True(arrow == null);
        }

        [Fact]
        public void Job12_FireBlast_NeedsManaAboveCost_BoxHitsAndSpends02sAfterEvent()
        {
            Scene();
            Enemy e = Foe(2.5f);
            s.Inventory.PickupWeapon(s.FireBlast, 2);
            Host.Step();
            // This leaves 20 mana. With 20 the press is refused and the state stays Idle; after
            // AddMana(1), at 21, the same press starts MagicAttack. The cost is 20, and mana must
            // be strictly above it.
            s.Player.UseMana(80);
            Tap("Attack2");
            Assert.Equal("Idle", State);
            s.Player.AddMana(1);
            Tap("Attack2");
            Assert.Equal("MagicAttack", State);
            Event("FireBlast");
            // 0.15 s after the event neither damage nor spending has happened. By 0.22 s the enemy
            // has taken 20 (30 → 10) and mana has dropped by 20, from 21 to 1.
            Host.StepSeconds(0.15f);
            Assert.Equal(30, e.GetHealth());
            Assert.Equal(21f, s.Player.GetMana());
            Host.StepSeconds(0.07f);
            Assert.Equal(10, e.GetHealth());
            Assert.Equal(1f, s.Player.GetMana());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Job13_MagicBlast_ShardsExpandThenHomeAndHit()
        {
            Scene();
            Enemy e = Foe(5f, 1f, 500);
            int hits = 0;
            e.OnAttackReceived.AddListener(_ => hits++);
            s.Inventory.PickupWeapon(s.MagicBlast, 2);
            Host.Step();
            Tap("Attack2");
            Assert.Equal("MagicBlast", State);
            // Magic blast takes its mana at the press: 100 → 70.
            Assert.Equal(70f, s.Player.GetMana());
            Host.StepSeconds(0.5f);
            HomingMissile[] shards = Object.FindObjectsOfType<HomingMissile>();
            Assert.Equal(6, shards.Length);
            foreach (HomingMissile m in shards)
            {
                // Half a second in, all six shards sit 0.8–1.2 from the player with their homing
                // component still disabled.
                Assert.InRange(Vector3.Distance(m.transform.position, Pos), 0.8f, 1.2f);
                Assert.False(m.enabled);
            }
            Host.StepSeconds(2.5f);
            Assert.Equal(6, hits);
            // Every shard hits once for 8: 500 − 48 = 452. No shard is left afterwards.
            Assert.Equal(500 - 8 * 6, e.GetHealth());
            Assert.Empty(Object.FindObjectsOfType<HomingMissile>());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Job14_CrystalRaise_ManaOnEventThenDelayedSphereHit()
        {
            Scene();
            Enemy e = Foe(2f, 1f, 100);
            s.Inventory.PickupWeapon(s.CrystalRaise, 2);
            Host.Step();
            Tap("Attack2");
            Assert.Equal("MagicAttackGround", State);
            // Crystal raise spends nothing at the press. It spends 15 at its event (100 → 85) and
            // places its effect 2 ahead of and 1 below the player's position.
            Assert.Equal(100f, s.Player.GetMana());
            Event("CrystalRaiseAttack");
            Assert.Equal(85f, s.Player.GetMana());
            GameObject fx = Named("Crystal Raise FX(Clone)");
            Assert.Equal(Pos + new Vector3(2f, -1f, 0f), fx.transform.position);
            // The hit is delayed: nothing at 0.25 s after the event, 30 damage by 0.35 s (100 →
            // 70).
            Host.StepSeconds(0.25f);
            Assert.Equal(100, e.GetHealth());
            Host.StepSeconds(0.1f);
            Assert.Equal(70, e.GetHealth());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Job15_Roll_SpeedImmunityAndCooldownFromItsEnd()
        {
            Scene();
            s.Roll.SetLocked(false);
            Tap("Roll");
            Assert.Equal("Roll", State);
            // The roll moves at 16. The player is immune at 0.3 s and no longer immune at 0.4 s.
            Assert.Equal(16f, Vel.x, 0);
            Host.StepSeconds(0.3f);
            Assert.True(s.Player.IsImmune);
            Host.StepSeconds(0.1f);
            Assert.False(s.Player.IsImmune);
            // 2 held frames plus the 24 frames of the two StepSeconds calls (0.4 s) plus the
            // frames until the state changes give the whole roll, 0.48–0.55 s.
            int roll = 2 + 24 + Until(() => State != "Roll"); // frames since the press was seen
            Assert.InRange(roll * Frame, 0.48f, 0.55f);
            // The cooldown counts from the roll's end. 0.85 s after it a roll is refused, and
            // about 0.2 s later one starts.
            Host.StepSeconds(0.85f);
            Tap("Roll");
            Assert.NotEqual("Roll", State);
            Host.StepSeconds(0.2f);
            Tap("Roll");
            Assert.Equal("Roll", State);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Roll_OpposingInputEndsItOnlyAfterTheMinimumLength()
        {
            Scene();
            s.Roll.SetLocked(false);
            Tap("Roll");
            Host.SetAxis("Horizontal", -1f);
            // Holding left against the roll ends it at 0.2–0.26 s, shorter than a full roll.
            int frames = 2 + Until(() => State != "Roll");
            Assert.InRange(frames * Frame, 0.2f, 0.26f);
        }

        void PoundFrom(float _x, float _y)
        {
            // The player is moved, allowed three frames to settle, made to jump, and given six
            // frames of rise. Then a second Jump is pressed with down held, which starts the
            // pound. Vertical is left at −1 for the caller to reset.
            s.PlayerObject.transform.position = new Vector3(_x, _y, 0f);
            Host.Step(3);
            Tap("Jump");
            Host.Step(6);
            Host.SetAxis("Vertical", -1f);
            Tap("Jump");
        }

        [Fact]
        public void Job16_GroundPound_KnockUpSlamBreakFloorDamage()
        {
            Scene();
            s.GroundPound.SetLocked(false);
            // One enemy floats above the path of the first pound. The other stands at 12, out of
            // reach of a pound from 8 but within reach of one from 10.
            Enemy above = Foe(9.5f, 3.5f), beside = Foe(12f, 1f, 300);
            PoundFrom(8f, 1.5f);
            Assert.Equal("Stomp", State);
            // At the pound's start the enemy overhead is knocked straight up at (0, 8) without
            // losing health.
            Assert.Equal(new Vector2(0f, 8f), above.GetComponent<EnemyAIControllerBase>().GetCollider().GetVelocity());
            Assert.Equal(30, above.GetHealth());
            Until(() => State == "StompGround");
            // Landing destroys the breakable floor. The player ends on the ground at y 1 and a
            // fire effect is spawned.
            Assert.True(s.BreakableFloor == null);
            Assert.Equal(1f, Pos.y, 2);
            Assert.False(s.MainCamera.GetComponent<Camera>().enabled);
            Assert.NotNull(Named("Ground Pound Fire(Clone)"));
            Event("GroundPoundStomp");
            // The GroundPoundStomp event starts the slam particles.
            Assert.True(Child<ParticleSystem>(s.SpriteObject, "Ground Pound Slam").isPlaying);
            Host.SetAxis("Vertical", 0f);
            Until(() => State == "Idle");
            Assert.Equal(30, above.GetHealth());
            Assert.Equal(300, beside.GetHealth());

            Host.StepSeconds(1f);
            PoundFrom(10f, 1f);
            Until(() => State == "StompGround");
            // The second pound lands next to the far enemy: 100 damage (300 → 200) and a launch of
            // (0, 10).
            Assert.Equal(200, beside.GetHealth());
            Assert.Equal(new Vector2(0f, 10f), beside.GetComponent<EnemyAIControllerBase>().GetCollider().GetVelocity());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void GroundPound_NeedsAirborneCachedJumpAndDown()
        {
            Scene();
            s.GroundPound.SetLocked(false);
            // Down held at take-off does not pound: six frames later the state is Jump.
            Host.SetAxis("Vertical", -1f);
            Tap("Jump");
            Host.Step(6);
            Assert.Equal("Jump", State);
            Host.SetAxis("Vertical", 0f);
            Tap("Jump");
            Host.Step(10);
            // Down pressed in mid-air without a new Jump press does not start a pound either. The
            // next Jump press, while airborne with down held, does.
            Host.SetAxis("Vertical", -1f);
            Host.Step(3);
            Assert.NotEqual("Stomp", State);
            Assert.False(Grounded);
            Tap("Jump");
            Assert.Equal("Stomp", State);
        }

        [Fact]
        public void Priorities_RollBeatsSword_StunPreemptsAPoundThatCannotEnd()
        {
            Scene();
            s.Roll.SetLocked(false);
            Tap("Attack1");
            // A roll cuts an ongoing sword swing, and a sword press during the roll is ignored.
            Tap("Roll");
            Assert.Equal("Roll", State);
            Tap("Attack1");
            Assert.Equal("Roll", State);
            Host.StepSeconds(1f);
            s.GroundPound.SetLocked(false);
            PoundFrom(0f, 1f);
            Assert.Equal("Stomp", State);
            // Taking damage during the stomp switches the current module to Stunned within two
            // frames. Vertical is still held down from PoundFrom.
            s.Player.TakeDamage(5);
            Host.Step(2);
            Assert.Equal("Stunned", s.Abilities.GetCurrentModule().GetName());
        }

        [Fact]
        public void Job17_Swing_AnchorCircleHitOncePerSwingAndLaunch()
        {
            Scene();
            s.Swing.SetLocked(false);
            Enemy e = Foe(7f, 5f, 100);
            // Point 1 of the rope's LineRenderer is its anchor end.
            LineRenderer rope = s.PlayerObject.GetComponentInChildren<LineRenderer>();
            s.PlayerObject.transform.position = new Vector3(0f, 10f, 0f);
            Host.PressButton("Swing");
            Host.Step(2);
            // From (0, 10) the rope reaches out 12.
            Assert.Equal(12f, Vector2.Distance(rope.GetPosition(1), Pos), 1);
            Host.ReleaseButton("Swing");
            Host.Step(2);
            for (int swing = 1; swing <= 2; swing++)
            {
                s.PlayerObject.transform.position = new Vector3(0f, 5f, 0f);
                Host.PressButton("Swing");
                Host.Step(2);
                Assert.Equal("Swing", State);
                Vector2 anchor = rope.GetPosition(1);
                // From (0, 5) the rope anchors at (3.5, 8.5), a radius of about 4.95. For 130
                // frames the player's distance from the anchor stays equal to it to three
                // decimals.
                Assert.Equal(new Vector2(3.5f, 8.5f), anchor);
                float radius = Vector2.Distance(anchor, Pos);
                for (int i = 0; i < 130; i++)
                {
                    Host.Step();
                    Assert.Equal(radius, Vector2.Distance(anchor, Pos), 3);
                }
                // The enemy at (7, 5) takes 15 once per swing: 85 after the first swing, 70 after
                // the second. It is launched at more than 10 horizontally and exactly 10
                // vertically.
                Assert.Equal(100 - 15 * swing, e.GetHealth());
                Vector2 launch = e.GetComponent<EnemyAIControllerBase>().GetCollider().GetVelocity();
                Assert.True(launch.x > 10f && launch.y == 10f, $"launch {launch}");
                Host.ReleaseButton("Swing");
                Host.Step(2);
                Assert.NotEqual("Swing", State);
            }
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Job18_Throw_KnifeOnEventHitsCooldownFromReleaseHud()
        {
            Scene();
            Enemy e = Foe(4f);
            Tap("Throw");
            Assert.Equal("LowThrow", State);
            Host.StepSeconds(0.25f);
            // No knife exists 0.25 s into the throw clip; the Throw event creates it.
            Assert.Empty(Object.FindObjectsOfType<ThrowableItem>());
            Event("Throw");
            ThrowableItem knife = Object.FindObjectOfType<ThrowableItem>();
            Assert.NotNull(knife);
            Host.Step(15);
            // 15 frames after the release the enemy at 4 has lost 15 (30 → 15), the knife is
            // destroyed and a break effect is spawned.
            Assert.Equal(15, e.GetHealth());
            Assert.True(knife == null);
            Assert.NotNull(Named("Knife Break(Clone)"));
            Host.StepSeconds(0.25f);
            // Half a second after the release the HUD cooldown fill reads about 0.75.
            Assert.InRange(s.ThrowCooldownFill.fillAmount, 0.72f, 0.78f);
            Host.StepSeconds(1.3f);
            // The cooldown runs from the release. A press about 1.8 s after it is refused, and one
            // 0.25 s later starts LowThrow.
            Tap("Throw");
            Assert.NotEqual("LowThrow", State);
            Host.StepSeconds(0.25f);
            Tap("Throw");
            Assert.Equal("LowThrow", State);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Throw_KnifeMissStopsAndVanishesAfter2s_BombHurtsEveryEnemyInRadius()
        {
            Scene();
            Tap("Throw");
            Event("Throw");
            ThrowableItem knife = Object.FindObjectOfType<ThrowableItem>();
            // Waits up to 60 frames for the missed knife to come to rest. It then stays put for
            // 1.9 s and is gone by 2.1 s.
            Until(() => knife.GetComponent<Rigidbody>().velocity == Vector3.zero, 60);
            Vector3 at = knife.transform.position;
            Host.StepSeconds(1.9f);
            Assert.Equal(at.x, knife.transform.position.x);
            Host.StepSeconds(0.2f);
            Assert.True(knife == null);

            // Enemies at 10.5 and 12.5 are inside the blast; the one at 16 is not.
            Enemy a = Foe(10.5f, 1f, 100), b = Foe(12.5f, 1f, 100), far = Foe(16f, 1f, 100);
            a.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            s.Inventory.PickupAbility(s.Bomb);
            Host.StepSeconds(2f);
            Tap("Throw");
            Assert.Equal("Throw", State);
            Event("Throw");
            Until(() => a.GetHealth() < 100, 90);
            Assert.NotNull(Named("Explosion(Clone)"));
            // The explosion takes 40 from each enemy in range (100 → 60) and leaves the far one at
            // 100. One frame later no ThrowableItem remains.
            Assert.Equal(new[] { 60, 60, 100 }, new[] { a.GetHealth(), b.GetHealth(), far.GetHealth() });
            Host.Step();
            Assert.Empty(Object.FindObjectsOfType<ThrowableItem>());
        }

        [Fact]
        public void Job19_WeaponSlots_ModuleUnderSlotDrivenByItsInput_Switch()
        {
            Scene();
            // The sword starts in slot 1 and slot 2 is empty. A picked-up weapon's module becomes
            // a child of its slot.
            Assert.IsType<SwordModule>(s.Slot1.GetEquippedModule());
            Assert.Null(s.Slot2.GetEquippedModule());
            s.Inventory.PickupWeapon(s.Dagger, 2);
            Host.Step();
            Assert.Same(s.Slot2.transform, s.Slot2.GetEquippedModule().transform.parent);
            // Attack2 drives slot 2's dagger and Attack1 drives slot 1's sword.
            Tap("Attack2");
            Assert.Equal("Dagger1", State);
            Until(() => State == "Idle");
            Tap("Attack1");
            Assert.Equal("Sword1", State);
            Until(() => State == "Idle");

            // Switching swaps the weapons and their modules. Each slot then has exactly one child,
            // and each input follows its slot, not the weapon.
            s.SwitchButton.onClick.Invoke();
            Host.Step();
            Assert.Same(s.Dagger, s.Inventory.GetEquippedWeapon1());
            Assert.IsType<DaggerModule>(s.Slot1.GetComponentsInChildren<WeaponModuleBase>().Single());
            Assert.IsType<SwordModule>(s.Slot2.GetComponentsInChildren<WeaponModuleBase>().Single());
            Assert.Equal(new[] { 1, 1 }, new[] { s.Slot1.transform.childCount, s.Slot2.transform.childCount });
            Tap("Attack1");
            Assert.Equal("Dagger1", State);
            Until(() => State == "Idle");
            Tap("Attack2");
            Assert.Equal("Sword1", State);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void WeaponSlots_SwitchMidAttack_EndsTheAttack()
        {
            Scene();
            s.Inventory.PickupWeapon(s.Dagger, 2);
            Host.Step();
            Tap("Attack2");
            // The dagger swing runs the animator at 1.5. Switching mid-swing returns it to 1, and
            // the player can turn within five frames, so the attack has ended.
            Assert.Equal(1.5f, s.PlayerAnimator.speed);
            s.SwitchButton.onClick.Invoke();
            Host.SetAxis("Horizontal", -1f);
            Host.Step(5);
            Assert.True(s.SpriteObject.transform.localScale.x < 0f);
            Assert.Equal(1f, s.PlayerAnimator.speed);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Job20_AbilityUnlocks_LevelStartLockTriggerAndBuyWithSouls()
        {
            Scene();
            // All three abilities start locked. Walking past x −4.6 unlocks only the ground pound
            // and deactivates the trigger object.
            Assert.True(s.GroundPound.IsLocked());
            Assert.True(s.Swing.IsLocked());
            Assert.True(s.Roll.IsLocked());
            Host.SetAxis("Horizontal", -1f);
            Until(() => Pos.x < -4.6f);
            Host.SetAxis("Horizontal", 0f);
            Host.Step(2);
            Assert.False(s.GroundPound.IsLocked());
            Assert.False(s.UnlockTrigger.gameObject.activeSelf);

            Host.TapKey(KeyCode.Escape);
            Host.Step();
            // Private pause-inventory arrays are read through Host. Index 3 of each belongs to the
            // same ability as BuyButtons[3].
            GameObject[] locked = Host.Get<GameObject[]>(s.PauseInventory, "m_abilityLockedImages");
            GameObject[] input = Host.Get<GameObject[]>(s.PauseInventory, "m_abilityInputButton");
            // With no souls the purchase fails and the button stays. With 30 souls it unlocks
            // Swing and leaves 5, so it costs 25. It also hides the button and the locked image
            // and shows the input button.
            s.BuyButtons[3].onClick.Invoke();
            Assert.True(s.Swing.IsLocked());
            Assert.True(s.BuyButtons[3].gameObject.activeSelf);
            s.Inventory.AddSouls(30);
            s.BuyButtons[3].onClick.Invoke();
            Assert.False(s.Swing.IsLocked());
            Assert.Equal(5, s.Inventory.Souls);
            Assert.False(s.BuyButtons[3].gameObject.activeSelf);
            Assert.False(locked[3].activeSelf);
            Assert.True(input[3].activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void BuyDoubleJumpAndSlide_OneMoreJumpInTheAirNotTwo_Rolls()
        {
            Scene();
            s.Inventory.AddSouls(50);
            // Roll starts here without SetLocked(false), so one of these two purchases unlocks it.
            s.BuyButtons[0].onClick.Invoke();
            s.BuyButtons[1].onClick.Invoke();
            Tap("Roll");
            Assert.Equal("Roll", State);
            Host.StepSeconds(1f);
            Tap("Jump");
            Host.Step(10);
            // The air jump gives an upward speed of 13–15. A third press 20 frames later leaves
            // the player falling, so only one extra jump is allowed.
            Tap("Jump");
            Assert.InRange(Vel.y, 13f, 15f);
            Host.Step(20);
            Tap("Jump");
            Assert.True(Vel.y < 0f, $"velocity {Vel}");
            Assert.Empty(Host.Exceptions);
        }
    }
}
