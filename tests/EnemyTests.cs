// Enemy jobs 21-25 and 27 through SurvivalScene.Build() and EnemyPrefabs, driven as the host: frames, inputs,
// the clips' animation events and the soul particles' collisions. The round loop is stopped: only the test's enemies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace GameTests
{
    /// <summary>
    /// Each test rebuilds the scene with Scene() and places its own enemies. It then advances
    /// frames, presses buttons and fires animation events by hand, checking health, running modules
    /// and spawned objects.
    /// </summary>
    public class EnemyTests
    {
        /// <summary>
        /// Each Scene() call replaces this field, so a test that builds more than once checks only
        /// the newest build.
        /// </summary>
        SurvivalScene s;

        void Scene()
        {
            s = SurvivalScene.Build();
            // Stopping the coroutines before any step keeps rounds from spawning enemies. The
            // three frames after that let the built objects run their first updates before a test
            // spawns anything.
            s.Game.StopAllCoroutines();
            Host.Step(3);
        }

        static Enemy Spawn(GameObject _prefab, float _x, float _y = 1f) =>
            Object.Instantiate(_prefab, new Vector3(_x, _y, 0f), Quaternion.identity).GetComponent<Enemy>();

        // A melee enemy whose own moves are locked (stun and freeze still run).
        Enemy Still(float _x)
        {
            Enemy e = Spawn(s.MeleePrefab, _x);
            // With these locked, nothing moves the enemy from where it was placed. The spreading
            // and chaining tests depend on that, since they count on exact gaps between
            // neighbours.
            Lock(e, "AIAggro", "AIWander", "AIMeleeAttackNew");
            return e;
        }

        static void Lock(Component _enemy, params string[] _modules)
        {
            // Each name is looked up on the EnemyAIStateManager of the component's own object, so
            // the component passed must sit on the enemy's root.
            foreach (string m in _modules) _enemy.GetComponent<EnemyAIStateManager>().GetModuleWithName(m).SetLocked(true);
        }

        static void Event(Component _enemy, string _message) =>
            Host.SendAnimationEvent(_enemy.GetComponentInChildren<EnemyAISpriteAnimator>().gameObject, "SendAnimationEvent", _message);

        /// <summary>
        /// This is null when no module runs, as for a Still enemy with no stun or freeze active.
        /// The status tests assert null to show an enemy is not frozen.
        /// </summary>
        static string Module(Component _enemy) => _enemy.GetComponent<EnemyAIStateManager>().GetCurrentModule()?.GetName();
        static string Sprite(Component _enemy) => _enemy.GetComponent<EnemyAIControllerBase>().GetCurrentSpriteState();
        static T AI<T>(Component _enemy) where T : EnemyAIModule => _enemy.GetComponentInChildren<T>();
        /// <summary>
        /// Passing true includes inactive children, so hidden icons, shields and beams are still
        /// found. First throws if no child has the name.
        /// </summary>
        static GameObject Child(Component _c, string _name) => _c.GetComponentsInChildren<Transform>(true).First(t => t.name == _name).gameObject;
        static int Count(string _prefix) => Object.FindObjectsOfType<GameObject>().Count(g => g.name.StartsWith(_prefix));
        static GameObject[] Crystals() => Object.FindObjectsOfType<GaiaVoidObelisk>().Select(c => c.gameObject).ToArray();
        static void Break(GameObject[] _crystals) { foreach (GameObject c in _crystals) c.GetComponent<Enemy>().ReceiveAttack(new AttackEffects(100)); }
        static SO_ItemBase[] Drops(float _x) => Object.FindObjectsOfType<DroppedItem>().Where(d => Mathf.Abs(d.transform.position.x - _x) < 2f).Select(d => d.GetItem()).ToArray();
        /// <summary>
        /// The texts come in child order. Job25 reads them as slot type, name, description, damage
        /// and effects.
        /// </summary>
        string[] Popup() => s.DroppedItemPopup.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToArray();

        /// <summary>
        /// The attack carries _damage (0 by default) plus one effect, so a status lands without a
        /// real hit. The tests pass _value as stacks for COLD, seconds for SLOW, a chance for
        /// ELECTROCUTE and a percentage for LIFESTEAL.
        /// </summary>
        static void Effect(Character _target, WeaponEffects _effect, float _value, int _damage = 0, GameObject _attacker = null) =>
            _target.ReceiveAttack(new AttackEffects(_damage, _attacker, new List<AttackEffect> { new AttackEffect(_effect, _value) }));

        /// <summary>
        /// The condition is checked before each step, so one that is already true returns 0. A
        /// timeout returns _limit (600 frames, ten seconds at 60 a second) without failing, and the
        /// caller's next assert catches it.
        /// </summary>
        int Until(Func<bool> _condition, int _limit = 600)
        {
            int f = 0;
            for (; !_condition() && f < _limit; f++) Host.Step();
            return f;
        }

        /// <summary>
        /// The button is held for two frames and gets two more after release, so a separate update
        /// sees the press and the release.
        /// </summary>
        void Tap(string _button) { Host.PressButton(_button); Host.Step(2); Host.ReleaseButton(_button); Host.Step(2); }
        /// <summary>
        /// The player's collider is moved rather than its transform. Three frames then let whatever
        /// depends on the player's place, such as the dropped-item popup, catch up.
        /// </summary>
        void Teleport(float _x) { s.Controller.GetCollider().SetPosition(new Vector3(_x, 1f, 0f)); Host.Step(3); }

        /// <summary>
        /// The SwordAttack event is sent right after the release with no step between, so the hit
        /// lands now instead of waiting for the clip. An enemy placed with Still(1.2f) is within
        /// its reach.
        /// </summary>
        void SwordHit()
        {
            Host.PressButton("Attack1");
            Host.Step(2);
            Host.ReleaseButton("Attack1");
            Host.SendAnimationEvent(s.SpriteObject, "SendAnimationEvent", "SwordAttack");
        }

        /// <summary>
        /// This is a box on the Level layer, used by the tests both as a platform and as a
        /// line-of-sight blocker.
        /// </summary>
        static GameObject Wall(Vector3 _position, Vector3 _size)
        {
            GameObject go = new GameObject("Wall");
            go.layer = LayerMask.NameToLayer("Level");
            go.transform.position = _position;
            go.AddComponent<BoxCollider>().size = _size;
            return go;
        }

        // ---- 21: enemy AI ----

        [Fact]
        public void Job21_MeleeEnemy_ChasesThePlayerAndSwingsOnItsClipEvent()
        {
            Scene();
            Enemy e = Spawn(s.MeleePrefab, 6f);
            // The enemy walks in from x 6 until the attack module takes over; one more frame lets
            // the clip start.
            Until(() => Module(e) == "AIMeleeAttackNew");
            Host.Step();
            // It stops between x 1 and 2, near the player at 0. Health is still 100, so entering
            // the attack alone does no damage.
            Assert.InRange(e.transform.position.x, 1f, 2f);
            Assert.Equal("MeleeAttack", e.GetComponentInChildren<Animator>().CurrentState);
            Assert.Equal(100, s.Player.GetHealth());
            // The module is unlocked before the Attack event is sent, and the event then takes 10
            // health, 100 to 90.
            AI<AIMeleeAttackModuleNew>(e).SetLocked(false);
            Event(e, "Attack");
            Assert.Equal(90, s.Player.GetHealth());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void StateManager_RunsBestUnlocked_AttackFinishesItsLength_OnlyPriority100Interrupts()
        {
            Scene();
            Enemy e = Spawn(s.MeleePrefab, 4f);
            EnemyAIModule aggro = e.GetComponent<EnemyAIStateManager>().GetModuleWithName("AIAggro");
            // Two frames in, aggro runs. Locking it brings AIWander on the very next frame, so the
            // choice is made again each frame from the unlocked modules.
            Host.Step(2);
            Assert.Equal("AIAggro", Module(e));
            aggro.SetLocked(true);
            Host.Step();
            Assert.Equal("AIWander", Module(e));
            aggro.SetLocked(false);
            Until(() => Module(e) == "AIMeleeAttackNew");
            // The player jumps to x -8 mid-attack, yet half a second later the attack still runs.
            s.Controller.GetCollider().SetPosition(new Vector3(-8f, 1f, 0f));
            Host.StepSeconds(0.5f);
            Assert.Equal("AIMeleeAttackNew", Module(e));
            // A 0.5 s stun takes over on the next frame and cuts the attack short. It has run out
            // 0.6 s later, and aggro is back.
            e.ReceiveAttackEffect(new AttackEffect(WeaponEffects.STUN, 0.5f));
            Host.Step();
            Assert.Equal("AIStun", Module(e));
            Host.StepSeconds(0.6f);
            Assert.Equal("AIAggro", Module(e));
        }

        [Fact]
        public void Wander_TurnsAtBothEndsOfAPlatform()
        {
            Scene();
            // The platform is 4 wide and centred on x 30, so its edges are at 28 and 32 and its
            // top at y 5.5. The enemy starts one unit above that top.
            Wall(new Vector3(30f, 5f, 0f), new Vector3(4f, 1f, 4f));
            Enemy e = Spawn(s.MeleePrefab, 30f, 6.5f);
            Lock(e, "AIAggro");
            float min = 30f, max = 30f;
            for (int i = 0; i < 600; i++)
            {
                Host.Step();
                min = Mathf.Min(min, e.transform.position.x);
                max = Mathf.Max(max, e.transform.position.x);
            }
            // Over ten seconds it gets within one or two units of each edge and turns back without
            // falling, its y staying at 6.5.
            Assert.InRange(min, 28f, 29f);
            Assert.InRange(max, 31f, 32f);
            Assert.Equal(6.5f, e.transform.position.y, 2);
        }

        [Fact]
        public void Aggro_ApproachesOrBacksOffToThePreferredDistanceFacingThePlayer()
        {
            Scene();
            // One ranged enemy stands 2.5 units left of the player and one 10 to the right. After
            // four seconds both sit 6 units away, one having backed off and one having closed in.
            Enemy near = Spawn(s.RangedPrefab, -2.5f), far = Spawn(s.RangedPrefab, 10f);
            Lock(near, "AIProjectileAttack");
            Lock(far, "AIProjectileAttack");
            Host.StepSeconds(4f);
            Assert.Equal(-6f, near.transform.position.x, 0);
            Assert.Equal(6f, far.transform.position.x, 0);
            // A positive animator x scale means facing right. near stands left of the player and
            // far stands right, so both face it.
            Assert.True(near.GetAnimator().transform.localScale.x > 0 && far.GetAnimator().transform.localScale.x < 0);
        }

        [Fact]
        public void TargetFinder_MeasuresDistanceFacingAndLineOfSightPastWalls()
        {
            Scene();
            Enemy left = Still(-4f), right = Still(5f);
            // A thin wall at x 2.5 stands between the player at 0 and the right enemy at 5, while
            // the left one at -4 has a clear view.
            GameObject wall = Wall(new Vector3(2.5f, 1f, 0f), new Vector3(0.5f, 3f, 4f));
            Host.Step(3);
            AITargetFinderModule l = AI<AITargetFinderModule>(left), r = AI<AITargetFinderModule>(right);
            // The distances come out exactly 4 and 5, which puts the player at x 0.
            Assert.Equal(new[] { 4f, 5f }, new[] { l.m_distanceToPlayer, r.m_distanceToPlayer });
            Assert.True(l.m_isFacingPlayer && l.m_hasLineOfSight);
            Assert.False(r.m_isFacingPlayer || r.m_hasLineOfSight);
            // Sight returns five frames after the wall is destroyed, so line of sight is measured
            // again while the game runs, not just once.
            Object.Destroy(wall);
            Host.Step(5);
            Assert.True(r.m_hasLineOfSight);
        }

        [Fact]
        public void FlyerCircle_HoversBesideAndAboveThePlayerAtItsPreferredDistance()
        {
            Scene();
            // The flyer starts 8 right of and 6 above the player, and with the charge locked it
            // only circles.
            Enemy e = Spawn(s.FlyerPrefab, 8f, 6f);
            Lock(e, "AIChargeAttack");
            // After three seconds to settle, it must stay 4 to 6 units away and 1 to 4 above for a
            // full second of frames.
            Host.StepSeconds(3f);
            for (int i = 0; i < 60; i++)
            {
                Host.Step();
                Vector3 offset = e.transform.position - s.PlayerObject.transform.position;
                Assert.InRange(offset.magnitude, 4f, 6f);
                Assert.InRange(offset.y, 1f, 4f);
            }
        }

        [Fact]
        public void Attacks_ChargeHitsOnceInItsHitFrames_AoEArrowAndBeamHurtThePlayer()
        {
            Scene();
            Enemy brute = Spawn(EnemyPrefabs.Brute(), 6f);
            Lock(brute, "AIAoEAttack");
            // Build.Set writes private fields: the charge no longer needs ground, and its mask
            // covers Level and Player.
            Build.Set(AI<AIChargeAttackModule>(brute), "m_requireGrounded", false, "m_AttackLayerMask", Build.Mask("Level", "Player"));
            // The first charge gets no StartHitFrames event. It carries the brute past x -2,
            // through the player, and health stays at 100.
            Until(() => Module(brute) == "AIChargeAttack");
            Until(() => Module(brute) != "AIChargeAttack");
            Assert.True(brute.transform.position.x < -2f);
            Assert.Equal(100, s.Player.GetHealth());
            Until(() => Module(brute) == "AIChargeAttack");
            // Opening the hit frames on the second charge leaves the player at 88 when that charge
            // ends.
            Event(brute, "StartHitFrames");
            Until(() => Module(brute) != "AIChargeAttack");
            Assert.Equal(88, s.Player.GetHealth());
            // Once unlocked, the AoE attack's event takes 15 more, 88 to 73.
            AI<AIAoEAttack>(brute).SetLocked(false);
            Until(() => Module(brute) == "AIAoEAttack");
            Event(brute, "Attack");
            Assert.Equal(73, s.Player.GetHealth());

            Scene();
            Enemy archer = Spawn(s.RangedPrefab, 7f);
            Until(() => Module(archer) == "AIProjectileAttack");
            Event(archer, "Attack");
            Arrow arrow = Object.FindObjectOfType<Arrow>();
            Assert.NotNull(arrow);
            // Host.Set gives the arrow drag 5. Two frames later its x speed is still between -14
            // and -13, flying left toward the player.
            Host.Set(arrow, "m_drag", 5f);
            Host.Step(2);
            Assert.InRange(arrow.GetComponent<Rigidbody>().velocity.x, -14f, -13f);
            // arrow == null turns true once the object is destroyed. Within 60 frames it has hit,
            // leaving the player at 92.
            Until(() => arrow == null, 60);
            Assert.Equal(92, s.Player.GetHealth());

            Scene();
            Enemy caster = Spawn(EnemyPrefabs.Caster(), 4f);
            int exits = 0;
            // Host.Get reads the module's private OnExitModule event so the test can count how
            // often the beam attack ends.
            Host.Get<UnityEngine.Events.UnityEvent>(AI<AIObjAttack>(caster), "OnExitModule").AddListener(() => exits++);
            Until(() => Module(caster) == "AIObjAttack");
            // Ten frames into the attack with no BeamOn event, health is still 100.
            Host.Step(10);
            Assert.Equal(100, s.Player.GetHealth());
            // BeamOn hurts for 4 at once (96 after two frames) and again about a quarter second
            // later (92), so the beam damages in timed ticks.
            Event(caster, "BeamOn");
            Host.Step(2);
            Assert.Equal(96, s.Player.GetHealth());
            Host.StepSeconds(0.26f);
            Assert.Equal(92, s.Player.GetHealth());
            // The attack ends within 1 to 90 frames, hiding the beam and raising OnExitModule
            // exactly once. The half second after that must cost no health.
            Assert.InRange(Until(() => Module(caster) != "AIObjAttack"), 1, 90);
            Assert.False(Child(caster, "Beam").activeSelf);
            Assert.Equal(1, exits);
            int left = s.Player.GetHealth();
            Host.StepSeconds(0.5f);
            Assert.Equal(left, s.Player.GetHealth());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void HitOnTouch_HurtsOncePerCooldownWhileTouching()
        {
            Scene();
            // A flyer with movement locked sits on the player at x 0, and touching hits for 4
            // within two frames, 100 to 96.
            Spawn(s.FlyerPrefab, 0f).GetComponent<EnemyAIControllerBase>().LockMovement(true);
            Host.Step(2);
            Assert.Equal(96, s.Player.GetHealth());
            // There is no second hit by 0.9 s but there is one by 1.1 s, so the cooldown falls
            // between those two times.
            Host.StepSeconds(0.9f);
            Assert.Equal(96, s.Player.GetHealth());
            Host.StepSeconds(0.2f);
            Assert.Equal(92, s.Player.GetHealth());
        }

        [Fact]
        public void Ghost_FadesOutToCircleAndInToCharge()
        {
            Scene();
            Enemy g = Spawn(EnemyPrefabs.Ghost(), 10f, 6f);
            // The material is read once up front. _FadeAmount must be 1 while circling and 0 about
            // half a second into the charge.
            Material m = g.GetSpriteRenderer().material;
            Host.StepSeconds(0.6f);
            Assert.Equal("AIFlyerCircleAggro", Module(g));
            Assert.Equal(1f, m.GetFloat("_FadeAmount"));
            Until(() => Module(g) == "AIChargeAttack");
            Host.StepSeconds(0.55f);
            Assert.Equal(0f, m.GetFloat("_FadeAmount"));
        }

        // ---- 22: status effects ----

        [Fact]
        public void Job22_SwordBleed_TicksWhileTheIconFollowsTheEnemy()
        {
            Scene();
            Enemy e = Still(1.2f);
            // Both fields are set so the numbers start at 100 rather than the 30 the other tests
            // rely on.
            Host.Set(e, "m_MaxHealth", 100);
            Host.Set(e, "m_Health", 100);
            // The sword takes 10 (100 to 90) and starts the bleed, which shows its icon.
            SwordHit();
            Assert.Equal(90, e.GetHealth());
            GameObject icon = Child(e, "Bleed Icon");
            Assert.True(icon.activeSelf);
            // The bleed takes 8 more in 0.9 s, 90 to 82.
            Host.StepSeconds(0.9f);
            Assert.Equal(82, e.GetHealth());
            // Checked with no step after the move, the icon already sits 1.6 above the enemy's new
            // position.
            e.GetComponent<EnemyAIControllerBase>().SetPosition(new Vector3(5f, 1f, 0f));
            Assert.Equal(new Vector3(5f, 2.6f, 0f), icon.transform.position);
            // After 5.2 s more the bleed is over: the icon is hidden and a further second costs
            // nothing.
            Host.StepSeconds(5.2f);
            Assert.False(icon.activeSelf);
            int left = e.GetHealth();
            Host.StepSeconds(1f);
            Assert.Equal(left, e.GetHealth());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Burn_TicksSpreadsToNeighboursClearsColdAndFreezingPutsItOut()
        {
            Scene();
            // near is 0.8 units from a and far is 3 units away, so only near should catch the
            // spread.
            Enemy a = Still(20f), near = Still(20.8f), far = Still(23f);
            Host.Step(2);
            Effect(a, WeaponEffects.COLD, 4);
            Effect(a, WeaponEffects.BURN, 3);
            Host.StepSeconds(1.05f);
            // About a second after four cold stacks and the burn, a and near have each lost 2 (30
            // to 28), while far keeps 30.
            Assert.Equal(new[] { 28, 28, 30 }, new[] { a.GetHealth(), near.GetHealth(), far.GetHealth() });
            // One more cold stack would be the fifth if the earlier four remained. No module runs
            // afterwards (no freeze), so the burn had cleared them, and the burn icon is still
            // shown.
            Effect(a, WeaponEffects.COLD, 1);
            Host.Step(2);
            Assert.Null(Module(a));
            Assert.True(Child(a, "Burn Icon").activeSelf);
            // A freeze puts the burn out: its icon hides, and a second later a is still at 28.
            Effect(a, WeaponEffects.FREEZE, 1);
            Host.Step(2);
            Assert.False(Child(a, "Burn Icon").activeSelf);
            Host.StepSeconds(1f);
            Assert.Equal(28, a.GetHealth());
        }

        [Fact]
        public void Cold_SlowsAndFreezesAtFiveStacks_ThenThaws()
        {
            Scene();
            Enemy e = Still(20f);
            EnemyAIGrounded body = e.GetComponent<EnemyAIGrounded>();
            Animator animator = e.GetComponentInChildren<Animator>();
            Host.Step(2);
            // Four stacks slow the enemy without freezing it. No module runs, and the walk force
            // limit drops to 0.3, a tenth of the 3 it returns to later.
            for (int i = 0; i < 4; i++) Effect(e, WeaponEffects.COLD, 1);
            Host.Step(2);
            Assert.Null(Module(e));
            Assert.Equal(0.3f, body.GetWalkForceLimit(), 3);
            // The fifth stack freezes it: AIFreeze runs, the icon shows and the animator stops.
            Effect(e, WeaponEffects.COLD, 1);
            Host.Step(2);
            Assert.Equal("AIFreeze", Module(e));
            Assert.True(Child(e, "Frozen Icon").activeSelf);
            Assert.Equal(0f, animator.speed);
            // It has thawed 3.1 s later. Five seconds after that the slow is gone too, and the
            // limit is back at 3.
            Host.StepSeconds(3.1f);
            Assert.Null(Module(e));
            Assert.False(Child(e, "Frozen Icon").activeSelf);
            Assert.Equal(1f, animator.speed);
            Host.StepSeconds(5f);
            Assert.Equal(3f, body.GetWalkForceLimit(), 3);
            // A freeze cleared by hand must also undo the greyscale look within five frames.
            Effect(e, WeaponEffects.FREEZE, 2f);
            Host.Step(2);
            e.ClearAttackEffect(WeaponEffects.FREEZE);
            Host.Step(5);
            Assert.Equal(0f, e.GetSpriteRenderer().material.GetFloat("_GreyscaleBlend"));
        }

        [Fact]
        public void Slow_AShorterSlowKeepsTheLongerOne_FlyerSpeedComesBack()
        {
            Scene();
            Enemy e = Spawn(s.FlyerPrefab, 20f, 5f);
            EnemyAIAir air = e.GetComponent<EnemyAIAir>();
            Host.Step(2);
            // A 2 s slow comes first, then a 0.5 s one, and speed drops from 30 to 3. It is still
            // 3 at one second, so the shorter slow did not replace the longer one, and it is back
            // to 30 by 2.1 s.
            Effect(e, WeaponEffects.SLOW, 2f);
            Effect(e, WeaponEffects.SLOW, 0.5f);
            Assert.Equal(3f, air.GetMoveSpeed(), 3);
            Host.StepSeconds(1f);
            Assert.Equal(3f, air.GetMoveSpeed(), 3);
            Host.StepSeconds(1.1f);
            Assert.Equal(30f, air.GetMoveSpeed(), 3);
        }

        [Fact]
        public void Electrocute_ChanceGatesIt_ChainsToNeighboursOnly()
        {
            Scene();
            Enemy a = Still(20f), near = Still(21f), far = Still(23f);
            Host.Step(2);
            Effect(a, WeaponEffects.ELECTROCUTE, 0);
            Assert.Equal(30, near.GetHealth());
            // A chance of 0 left near at 30. With 100, the neighbour one unit away loses 2, while
            // a itself and far, 3 units off, keep 30.
            Effect(a, WeaponEffects.ELECTROCUTE, 100);
            Assert.Equal(new[] { 30, 28, 30 }, new[] { a.GetHealth(), near.GetHealth(), far.GetHealth() });
        }

        [Fact]
        public void Lifesteal_HealsTheAttackerByItsShareAtMostThree()
        {
            Scene();
            Enemy e = Still(20f);
            e.UpdateMaxHealth(10f);
            e.Heal(1000);
            Host.Step(2);
            s.Player.TakeDamage(40);
            // With the player at 60, 20 percent of 10 damage heals 2 (to 62). 20 percent of 50
            // would be 10, but the heal stops at 3 (to 65).
            Effect(e, WeaponEffects.LIFESTEAL, 20, 10, s.PlayerObject);
            Assert.Equal(62, s.Player.GetHealth());
            Effect(e, WeaponEffects.LIFESTEAL, 20, 50, s.PlayerObject);
            Assert.Equal(65, s.Player.GetHealth());
        }

        [Fact]
        public void Poison_TicksAndSpreadsOnDeathOnlyFromAPoisonedEnemy()
        {
            Scene();
            Enemy a = Still(20f), b = Still(21.5f), c = Still(30f), d = Still(31.5f);
            Host.Step(2);
            // Poison shows its icon and takes 2 in about a second, 30 to 28.
            Effect(a, WeaponEffects.POISON, 2);
            Assert.True(Child(a, "Poison Icon").activeSelf);
            Host.StepSeconds(1.05f);
            Assert.Equal(28, a.GetHealth());
            // a dies poisoned and c dies clean, each with a neighbour 1.5 units away. Only a's
            // neighbour b catches poison, and b then loses 2.
            a.TakeDamage(100);
            c.TakeDamage(100);
            Host.Step();
            Assert.True(Child(b, "Poison Icon").activeSelf);
            Assert.False(Child(d, "Poison Icon").activeSelf);
            Host.StepSeconds(1.05f);
            Assert.Equal(new[] { 28, 30 }, new[] { b.GetHealth(), d.GetHealth() });
        }

        // ---- 23: bosses ----

        [Fact]
        public void Job23_GaiaAndVoid_ShieldedByCrystals_DownedWhenTheyBreak_GetUpShielded()
        {
            Scene();
            Enemy gaia = Spawn(s.GaiaPrefab, -6f, 9f), vd = Spawn(s.VoidPrefab, 6f, 11f);
            GameObject gaiaShield = AI<GaiaModule>(gaia).GetShieldObject(), voidShield = AI<VoidModule>(vd).GetShieldObject();
            // After 0.3 s, one Attack event from Gaia raises three crystals, and both shields are
            // up.
            Host.StepSeconds(0.3f);
            Event(gaia, "Attack");
            GameObject[] crystals = Crystals();
            Assert.Equal(3, crystals.Length);
            Assert.True(gaiaShield.activeSelf && voidShield.activeSelf);
            // With the shields up, 50 damage to each leaves both at 400.
            gaia.ReceiveAttack(new AttackEffects(50));
            vd.ReceiveAttack(new AttackEffects(50));
            Assert.Equal(new[] { 400, 400 }, new[] { gaia.GetHealth(), vd.GetHealth() });
            Host.Step(2);
            // Each crystal holds two lines. Their end points, taken into world space, lie about 2
            // units from Gaia's shield and Void's shield respectively.
            LineRenderer[] lines = crystals[0].GetComponentsInChildren<LineRenderer>();
            Assert.InRange(Vector3.Distance(crystals[0].transform.TransformPoint(lines[0].GetPosition(1)), gaiaShield.transform.position), 1.9f, 2.1f);
            Assert.InRange(Vector3.Distance(crystals[0].transform.TransformPoint(lines[1].GetPosition(1)), voidShield.transform.position), 1.9f, 2.1f);

            // Breaking every crystal drops both shields within a frame, and the same 50 damage now
            // lands, 400 to 350.
            Break(crystals);
            Host.Step();
            Assert.False(gaiaShield.activeSelf || voidShield.activeSelf);
            gaia.ReceiveAttack(new AttackEffects(50));
            vd.ReceiveAttack(new AttackEffects(50));
            Assert.Equal(new[] { 350, 350 }, new[] { gaia.GetHealth(), vd.GetHealth() });
            // Two seconds later both are Downed, and Gaia has come down to y 0.9 to 1.5.
            Host.StepSeconds(2f);
            Assert.Equal(new[] { "Downed", "Downed" }, new[] { Sprite(gaia), Sprite(vd) });
            Assert.InRange(gaia.transform.position.y, 0.9f, 1.5f);
            // After 3.1 s more both are getting up. The Attack events then bring back both
            // shields, three new crystals and three Ghost skulls.
            Host.StepSeconds(3.1f);
            Assert.Equal(new[] { "Getup", "Getup" }, new[] { Sprite(gaia), Sprite(vd) });
            Event(gaia, "Attack");
            Event(vd, "Attack");
            Assert.True(gaiaShield.activeSelf && voidShield.activeSelf);
            Assert.Equal(3, Crystals().Length);
            Assert.Equal(3, Count("Ghost"));
            Host.Step();
            Assert.DoesNotContain("Getup", new[] { Sprite(gaia), Sprite(vd) });
            Assert.Empty(Host.Exceptions);
        }

        // GaiaModule.ChangePhase must not divide two ints, or a damaged Gaia gets up in phase 3 and sends hornets.
        [Fact]
        public void Gaia_GettingUpAt80PercentStaysInPhase1_CrystalsOnlyNoHornets()
        {
            Scene();
            Enemy gaia = Spawn(s.GaiaPrefab, -6f, 9f);
            Host.StepSeconds(0.3f);
            Event(gaia, "Attack");
            Break(Crystals());
            Host.Step();
            // 80 of 400 leaves 320, or 80 percent, with the shields down.
            gaia.ReceiveAttack(new AttackEffects(80));
            Event(gaia, "Attack");
            Host.Step();
            Assert.Equal(3, Crystals().Length);
            // Five more Attack events bring the crystals from 3 to 8, and no flying circler
            // appears.
            for (int i = 0; i < 5; i++) Event(gaia, "Attack");
            Assert.Equal(8, Crystals().Length);
            Assert.Empty(Object.FindObjectsOfType<AIFlyerCircleAggro>());
        }

        [Fact]
        public void Void_PhasesFollowHealth_SkullsOnlyAtFirstThenStrikesAndBeams()
        {
            Scene();
            Enemy vd = Spawn(s.VoidPrefab, 6f, 11f);
            Host.StepSeconds(0.3f);
            // At full health, Attack events summon Ghost skulls: 3 after the first, 9 after six
            // more, with no Dragon Strike or Void Beam.
            Event(vd, "Attack");
            Assert.Equal(3, Count("Ghost"));
            for (int i = 0; i < 6; i++) Event(vd, "Attack");
            Assert.Equal(9, Count("Ghost"));
            Assert.Equal(0, Count("Dragon Strike") + Count("Void Beam"));
            // After 300 damage, six more events bring in both Dragon Strikes and Void Beams.
            vd.ReceiveAttack(new AttackEffects(300));
            for (int i = 0; i < 6; i++) Event(vd, "Attack");
            Assert.True(Count("Dragon Strike") > 0 && Count("Void Beam") > 0);
        }

        [Fact]
        public void GaiaVoidTwins_ShareShieldPhaseAndDowning()
        {
            // GaiaVoidModule keeps its phase, shield and downed state in static fields, which outlive Host.Reset:
            // put them back to a fresh game's values so this test does not depend on an earlier run.
            foreach (var (field, value) in new (string, object)[] { ("m_currentPhase", 0), ("m_isDowned", false), ("m_isShieldActive", false), ("m_downedTimer", new CooldownTimer(5)) })
                typeof(GaiaVoidModule).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
            Scene();
            Enemy gaia = Spawn(EnemyPrefabs.GaiaVoid(true), -6f, 7f), vd = Spawn(EnemyPrefabs.GaiaVoid(false), 6f, 7f);
            GameObject[] shields = { Child(gaia, "Shield"), Child(vd, "Shield") };
            Host.Step(2);
            // One Attack from Gaia raises three crystals and the shields on both twins.
            Event(gaia, "Attack");
            Host.Step(2);
            Assert.Equal(3, Crystals().Length);
            Assert.True(shields[0].activeSelf && shields[1].activeSelf);
            // Void's Attack here summons one Ghost, not the three of the separate Void.
            Event(vd, "Attack");
            Assert.Equal(1, Count("Ghost"));
            // Breaking the crystals drops both shields and downs both twins, and 3.1 s later Void
            // is getting up.
            Break(Crystals());
            Host.StepSeconds(2f);
            Assert.False(shields[0].activeSelf || shields[1].activeSelf);
            Assert.Equal(new[] { "Downed", "Downed" }, new[] { Sprite(gaia), Sprite(vd) });
            Host.StepSeconds(3.1f);
            Assert.Equal("Getup", Sprite(vd));
            // Gaia's Attack then restores both shields and three crystals.
            Event(gaia, "Attack");
            Host.Step(2);
            Assert.True(shields[0].activeSelf && shields[1].activeSelf);
            Assert.Equal(3, Crystals().Length);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void MutantBoss_HitAndDeathEffects_ThornsSinkAway_TouchingThemKills()
        {
            Scene();
            Boss boss = Object.Instantiate(EnemyPrefabs.MutantBoss(), new Vector3(20f, 2.5f, 0f), Quaternion.identity).GetComponent<Boss>();
            Host.Step();
            // A 50-damage hit sets timeScale to 0, turns the sprite red, spawns two hit effects
            // and switches the camera off for a shake.
            boss.TakeDamage(50);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(Color.red, boss.m_spriteRenderer.color);
            Assert.Equal(2, Count("Blood Hit") + Count("Hit Explosion"));
            Assert.False(s.MainCamera.GetComponent<Camera>().enabled);
            // Five frames after a further 10 damage, time and colour are back to normal.
            boss.TakeDamage(10);
            Host.Step(5);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(Color.white, boss.m_spriteRenderer.color);
            // The 250-damage kill slows time to 0.1, shows the soul, plays the dying clip and
            // spawns two death effects. Time is back at 1 after 3.1 s.
            boss.TakeDamage(250);
            Assert.Equal(0.1f, Time.timeScale, 3);
            Assert.True(boss.m_soul.activeSelf);
            Assert.Equal("MutantDying", boss.GetComponent<Animator>().CurrentState);
            Assert.Equal(2, Count("Blood Die") + Count("Die Explosion"));
            Host.StepSeconds(3.1f);
            Assert.Equal(1f, Time.timeScale);

            // Thorns spawned far from the player sink away within 1.5 s. Moved to x -4 and spawned
            // again, they kill the player within half a second.
            boss.GetComponent<MutantEffects>().SpawnThorns();
            Assert.Equal(1, Count("Thorns"));
            Host.StepSeconds(1.5f);
            Assert.Equal(0, Count("Thorns"));
            boss.transform.position = new Vector3(-4f, 2.5f, 0f);
            boss.GetComponent<MutantEffects>().SpawnThorns();
            Host.StepSeconds(0.5f);
            Assert.True(s.Player == null);
        }

        // ---- 24: loot ----

        [Fact]
        public void Job24_KilledBruteGivesGoldSoulsWithManaAndACommonWeapon()
        {
            Scene();
            Enemy brute = Spawn(EnemyPrefabs.Brute(), 20f);
            Host.Step();
            s.Player.UseMana(50);
            int gold = s.Inventory.Gold, soulsBefore = s.Inventory.Souls;
            brute.ReceiveAttack(new AttackEffects(1000));
            Host.Step();
            // The kill pays 8 to 20 gold, and the HUD text shows the new total.
            Assert.InRange(s.Inventory.Gold - gold, 8, 20);
            Assert.Equal(s.Inventory.Gold.ToString(), s.GoldText.text);
            // The soul particle system holds 2 to 4 particles. Each collision sent with the player
            // adds one soul and 4 mana, which the 50 spent earlier leaves room for.
            int souls = s.SoulParticles.GetComponent<ParticleSystem>().particleCount;
            Assert.InRange(souls, 2, 4);
            float mana = s.Player.GetMana();
            for (int i = 0; i < souls; i++) Host.SendParticleCollision(s.SoulParticles, s.PlayerObject);
            Assert.Equal(soulsBefore + souls, s.Inventory.Souls);
            Assert.Equal(mana + 4 * souls, s.Player.GetMana());
            // Exactly one item drops near x 20: a common Sword or Bow that is a new object, not
            // the scene's own.
            SO_ItemBase drop = Drops(20f).Single();
            Assert.Equal(ItemRarity.COMMON, drop.GetItemRarity());
            Assert.Contains(drop.GetItemName(), new[] { "Sword", "Bow" });
            Assert.DoesNotContain(drop, new SO_ItemBase[] { s.Sword, s.Bow });
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Loot_BossDropsByTypeAndRarity_SpawnedSkullsDropNothing()
        {
            Scene();
            Enemy gaia = Spawn(s.GaiaPrefab, -20f, 9f), vd = Spawn(s.VoidPrefab, 20f, 11f);
            Host.StepSeconds(0.3f);
            // Void's Attack summons Ghost skulls, and killing them adds no gold and no soul
            // particles.
            Event(vd, "Attack");
            int gold = s.Inventory.Gold;
            foreach (Enemy skull in Object.FindObjectsOfType<Enemy>().Where(e => e.name.StartsWith("Ghost"))) skull.ReceiveAttack(new AttackEffects(1000));
            Host.Step();
            Assert.Equal(gold, s.Inventory.Gold);
            Assert.Equal(0, s.SoulParticles.GetComponent<ParticleSystem>().particleCount);
            // Gaia at -20 drops a rare equipped weapon and the scene's potion. Void at 20 drops a
            // new Magic Blast and either the scene's throwing knife or its bomb.
            gaia.ReceiveAttack(new AttackEffects(1000));
            vd.ReceiveAttack(new AttackEffects(1000));
            Host.Step();
            SO_ItemBase[] left = Drops(-20f), right = Drops(20f);
            Assert.Equal(ItemRarity.RARE, left.OfType<SO_EquippedWeaponBase>().Single().GetItemRarity());
            Assert.Contains(s.Potion, left);
            SO_ItemBase magic = right.OfType<SO_EquippedWeaponBase>().Single();
            Assert.Equal("Magic Blast", magic.GetItemName());
            Assert.NotSame(s.MagicBlast, magic);
            Assert.Contains(right.OfType<SO_ThrownWeaponBase>().Single(), new[] { s.ThrowingKnife, (SO_ThrownWeaponBase)s.Bomb });
        }

        // ---- 25: dropped items ----

        [Fact]
        public void Job25_PopupPickupIntoFreeSlot_FullSlotsAskWhichAndLeaveTheOldWeapon()
        {
            Scene();
            // At x 3 the player stands by the dropped dagger, and the popup lists slot, name,
            // description, damage and two effects.
            Teleport(3f);
            Assert.True(s.DroppedItemPopup.activeSelf);
            Assert.Equal(new[] { "Primary Weapon", "Daggers", "A daggers.", "Dmg : 6", "Poison\nLifesteal\n" }, Popup());
            Assert.Equal(new Color(0.2f, 0.5f, 1f), s.PopupTitle.color);
            GameObject dagger = s.DroppedDagger.gameObject;
            // Interact puts the dagger in the free second slot and destroys the dropped object.
            Tap("Interact");
            Assert.Same(s.Dagger, s.Inventory.GetEquippedWeapon2());
            Assert.True(dagger == null);
            Assert.False(s.DroppedItemPopup.activeSelf);

            // At x 13 the bow is offered with both slots full, so the weapon select opens and time
            // stops.
            Teleport(13f);
            Tap("Interact");
            Assert.True(s.WeaponSelect.gameObject.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            // Attack1 picks the first slot: the bow replaces the Sword, the dagger stays, time
            // resumes, and the Sword now lies where the bow was.
            Tap("Attack1");
            Assert.Same(s.MultishotBow, s.Inventory.GetEquippedWeapon1());
            Assert.Same(s.Dagger, s.Inventory.GetEquippedWeapon2());
            Assert.False(s.WeaponSelect.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.Same(s.Sword, s.DroppedBow.GetItem());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void DroppedItems_ThrownSwaps_PotionAddsWithoutWeaponLines_LeavingHidesThePopup()
        {
            Scene();
            // Picking up the bomb at x -3 swaps it with the equipped throwing knife, which stays
            // on the ground.
            Teleport(-3f);
            Tap("Interact");
            Assert.Same(s.Bomb, s.Inventory.GetThrownWeapon1());
            Assert.Same(s.ThrowingKnife, s.DroppedBomb.GetItem());
            Teleport(3f);
            // A potion dropped at x 6 shows no weapon lines; index 2, the description, is left out
            // of the comparison.
            s.Loot.CreateDroppedItem(s.Potion).transform.position = new Vector3(6f, 0.25f, 0f);
            Teleport(6f);
            Assert.Equal(new[] { "Item", "Health Potion", "", "" }, Popup().Where((t, i) => i != 2));
            int potions = s.Inventory.HealthPotions;
            // Interact adds one potion and leaves nothing on the ground.
            Tap("Interact");
            Assert.Equal(potions + 1, s.Inventory.HealthPotions);
            Assert.Empty(Drops(6f));
            // The popup shows again near the bomb's spot and hides once the player is at -10.
            Teleport(-3f);
            Assert.True(s.DroppedItemPopup.activeSelf);
            Teleport(-10f);
            Assert.False(s.DroppedItemPopup.activeSelf);
        }

        // ---- 27: feedback ----

        [Fact]
        public void Job27_HitAndKillFeedback_ShakeFlashParticlesDecalSoundsAndHudFlash()
        {
            Scene();
            Enemy e = Still(1.2f);
            Camera camera = s.MainCamera.GetComponent<Camera>();
            Material m = e.GetSpriteRenderer().material;
            // A sword hit switches the camera off for a shake and spawns one blood, one explosion
            // and one sound object. A frame later the hit flash blend is 0.2.
            SwordHit();
            Assert.False(camera.enabled);
            Assert.Equal(new[] { 1, 1, 1 }, new[] { Count("Blood Hit"), Count("Hit Explosion"), Count("SFX_Enemy Hit") });
            Host.Step();
            Assert.Equal(0.2f, m.GetFloat("_HitEffectBlend"), 3);
            // The kill adds one of each death effect and a blood decal coloured at the midpoint of
            // the enemy's blood gradient. The shake ends 10 to 40 frames later.
            e.ReceiveAttack(new AttackEffects(1000));
            Host.Step();
            Assert.Equal(new[] { 1, 1, 1 }, new[] { Count("Blood Die"), Count("Die Explosion"), Count("SFX_Enemy Die") });
            Assert.Equal(e.GetBloodColour().Evaluate(0.5f), Object.FindObjectsOfType<SpriteRenderer>().Single(r => r.name.StartsWith("Blood Decal")).color);
            Assert.InRange(Until(() => camera.enabled), 10, 40);

            // A hit on the player turns its sprite red. A frame later the HUD flash is near full
            // alpha, and by 0.3 s it has faded and the colour is white again.
            s.Player.TakeDamage(10);
            SpriteRenderer player = s.SpriteObject.GetComponent<SpriteRenderer>();
            Assert.Equal(Color.red, player.color);
            Host.Step();
            Assert.InRange(s.HitFlash.alpha, 0.9f, 1f);
            Host.StepSeconds(0.3f);
            Assert.InRange(s.HitFlash.alpha, 0f, 0.1f);
            Assert.Equal(Color.white, player.color);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void CameraShake_SetReplacesAddStacksUpToOne_ShakeLastsTheTrauma()
        {
            Scene();
            Camera camera = s.MainCamera.GetComponent<Camera>();
            // This starts a shake and returns its length in seconds, counting frames at 60 per
            // second until the camera is back on.
            Func<Action, float> shake = _start => { _start(); return Until(() => camera.enabled) / 60f; };
            // Setting 0.25 twice lasts about 0.25 s, so a set replaces. Adding 0.25 twice lasts
            // about 0.5 s, so adds stack. Adding 0.8 twice lasts about 1 s, so the total stops at
            // 1.
            Assert.InRange(shake(() => { s.CameraShake.SetTrauma(0.25f); s.CameraShake.SetTrauma(0.25f); }), 0.2f, 0.3f);
            Assert.InRange(shake(() => { s.CameraShake.AddTrauma(0.25f); s.CameraShake.AddTrauma(0.25f); }), 0.45f, 0.55f);
            Assert.InRange(shake(() => { s.CameraShake.AddTrauma(0.8f); s.CameraShake.AddTrauma(0.8f); }), 0.95f, 1.05f);
        }

        [Fact]
        public void TimeSlowdown_EndsAfterRealTime_PauseHoldsIt_PauseMenuFocusStillAnimates()
        {
            Scene();
            // Half speed for 1 s also halves the fixed step, 0.02 to 0.01.
            s.TimeManager.SetTimeScale(0.5f, 1f);
            Assert.Equal(0.5f, Time.timeScale);
            Assert.Equal(0.01f, Time.fixedDeltaTime, 4);
            // After 0.5 s, Escape pauses at scale 0, and two paused seconds still grow the resume
            // button to 1.25.
            Host.StepSeconds(0.5f);
            Host.TapKey(KeyCode.Escape);
            Assert.Equal(0f, Time.timeScale);
            Host.StepSeconds(2f);
            Assert.Equal(1.25f, s.ResumeButton.transform.localScale.x, 2);
            // Unpausing restores 0.5. The slowdown still holds after 0.9 s of unpaused time and
            // ends by 1.1 s, so paused time did not count.
            Host.TapKey(KeyCode.Escape);
            Assert.Equal(0.5f, Time.timeScale);
            Host.StepSeconds(0.4f);
            Assert.Equal(0.5f, Time.timeScale);
            Host.StepSeconds(0.2f);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(0.02f, Time.fixedDeltaTime, 4);
            // Without a duration, the new scale stays put.
            s.TimeManager.SetTimeScale(0.3f);
            Host.StepSeconds(2f);
            Assert.Equal(0.3f, Time.timeScale, 3);
        }

        [Fact]
        public void Music_AdaptiveVolumeFollowsEnemiesInNormalRounds_RoundTypeChangesFade()
        {
            Scene();
            AudioSource round = Host.Get<AudioSource>(s.Music, "m_roundMusic"), shop = Host.Get<AudioSource>(s.Music, "m_shopMusic");
            // Five locked enemies stand in view, and after 4 s the round music is at 0.3.
            Enemy[] enemies = Enumerable.Range(0, 5).Select(i => Still(20f + 2 * i)).ToArray();
            Host.StepSeconds(4f);
            Assert.Equal(0.3f, round.volume, 3);
            // With all of them dead, the volume eases down to between 0.22 and 0.27 within 2.1 s.
            foreach (Enemy e in enemies) e.ReceiveAttack(new AttackEffects(1000));
            Host.StepSeconds(2.1f);
            Assert.InRange(round.volume, 0.22f, 0.27f);
            // The test invokes RoundChanged itself, since Scene() stopped the game's coroutines. A
            // shop round fades the round music out and the shop music in at 0.5.
            s.Game.RoundChanged.Invoke(2, RoundType.SHOP);
            Host.StepSeconds(2.1f);
            Assert.Equal(0f, round.volume, 1);
            Assert.Equal(0.5f, shop.volume, 1);
            // A boss round brings boss music to 0.7 and silences the other two, and a normal round
            // fades the boss track out within 1.1 s.
            s.Game.RoundChanged.Invoke(3, RoundType.BOSS);
            Host.StepSeconds(2.1f);
            AudioSource boss = Host.Get<AudioSource>(s.Music, "m_bossMusic");
            Assert.Equal(0.7f, boss.volume, 1);
            Assert.Equal(0f, round.volume, 1);
            Assert.Equal(0f, shop.volume, 1);
            s.Game.RoundChanged.Invoke(4, RoundType.NORMAL);
            Host.StepSeconds(1.1f);
            Assert.Equal(0f, boss.volume, 1);
        }
    }
}
