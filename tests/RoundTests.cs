// Survival jobs 1-7 and 26 through SurvivalScene.Build(), driven as the host: frames, keys, buttons, animation
// events, particle collisions; enemies are killed through their health as a weapon would.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace GameTests
{
    /// <summary>
    /// Tests drive the scene's round loop and HUD as the player would. Rounds are recorded from
    /// RoundChanged, and waits are counted in frames at 60 per second.
    /// </summary>
    public class RoundTests
    {
        /// <summary>
        /// Expected rarity colours, compared by exact equality with HUD backgrounds and inspector
        /// titles.
        /// </summary>
        static readonly Color Common = new Color(0.7f, 0.7f, 0.7f), Epic = new Color(0.6f, 0.2f, 0.9f), Legendary = new Color(1f, 0.6f, 0.1f);

        /// <summary>
        /// Filled with (round number, round type) in the order RoundChanged fires. xUnit makes a
        /// fresh instance per test, so the list starts empty each time.
        /// </summary>
        readonly List<(int, RoundType)> m_rounds = new List<(int, RoundType)>();

        // The scene, optionally with another round sequence (an inspector value), rounds recorded as they change.
        SurvivalScene Scene(params RoundType[] _sequence)
        {
            SurvivalScene s = SurvivalScene.Build();
            // Written right after Build, before any frame runs, so the game reads the test's
            // sequence instead of its inspector value.
            if (_sequence.Length > 0) Host.Set(s.Game, "m_roundSequence", _sequence);
            // Added before the first frame so round 1 is recorded too.
            s.Game.RoundChanged.AddListener((r, t) => m_rounds.Add((r, t)));
            return s;
        }

        // The scene without rounds (no enemies come), after its first frames.
        static SurvivalScene Quiet()
        {
            SurvivalScene s = SurvivalScene.Build();
            s.Game.StopAllCoroutines();
            Host.Step(10);
            return s;
        }

        static bool StepUntil(Func<bool> _done, float _seconds = 6f)
        {
            // Steps at most _seconds × 60 frames; 2 s gives 120. It returns the final check, so a
            // condition that became true on the last frame still counts.
            for (int i = 0; i < _seconds * 60 && !_done(); i++) Host.Step();
            return _done();
        }

        void NextRound(float _seconds = 6f)
        {
            // The count is taken before stepping, so only a round that starts during this wait
            // passes.
            int count = m_rounds.Count;
            Assert.True(StepUntil(() => m_rounds.Count > count, _seconds), "no new round");
        }

        static Enemy[] Enemies() => Object.FindObjectsOfType<Enemy>();

        static void KillAll()
        {
            // Deals each enemy its current health. The step lets deaths be handled before the next
            // check.
            foreach (Enemy e in Enemies()) e.TakeDamage(e.GetHealth());
            Host.Step();
        }

        static void Tap(string _button)
        {
            Host.PressButton(_button);
            Host.Step(2);
            Host.ReleaseButton(_button);
            Host.Step();
        }

        /// <summary>
        /// True only if an AudioSource named "SFX_" plus the name is playing at that moment.
        /// </summary>
        static bool Playing(string _sfx) => Object.FindObjectsOfType<AudioSource>().Any(a => a.name == "SFX_" + _sfx && a.isPlaying);

        static bool Exists(string _name) => Object.FindObjectsOfType<Transform>().Any(t => t.name == _name);

        /// <summary>
        /// Reads a private AudioSource field of the music object by name.
        /// </summary>
        static AudioSource Music(SurvivalScene _s, string _field) => Host.Get<AudioSource>(_s.Music, _field);

        [Fact]
        public void Job01_Rounds_NewRoundWhenClearedSequenceCyclesHudScalingMusicSfx()
        {
            SurvivalScene s = Scene();
            // Long immunity keeps the round's enemies from killing the player while rounds are
            // stepped through.
            s.Player.SetImmunity(1000f);
            NextRound(2f);
            Assert.Equal((1, RoundType.NORMAL), m_rounds[0]);
            Assert.Equal("1", s.RoundText.text);
            // Round 1 sets health scaling to 1.05 and damage to 1.01. By round 6 they are 1.3 and
            // 1.06, matching 1 + 0.05 × round and 1 + 0.01 × round.
            Assert.Equal(1.05f, s.Scaling.GetHealthMultipler(), 4);
            Assert.Equal(1.01f, s.Scaling.GetDamageMultipler(), 4);
            Assert.True(Playing("Round"));
            Assert.True(Music(s, "m_roundMusic").isPlaying);
            Host.Step(5);
            // Both round-1 enemies start at 31 health under that scaling.
            Assert.Equal(new[] { 31, 31 }, Enemies().Select(e => e.GetHealth()));
            Host.StepSeconds(4f);
            // Four more seconds with enemies alive bring no new round.
            Assert.Single(m_rounds);

            for (int round = 2; round <= 6; round++)
            {
                KillAll();
                // A shop round waits for F before the next round can start.
                if (s.ShopUI.activeSelf) Host.TapKey(KeyCode.F);
                NextRound();
                Assert.Equal(round.ToString(), s.RoundText.text);
                Host.StepSeconds(2.1f);
                if (round == 4)
                {
                    // 2.1 s into round 4 (shop) the shop music plays at 0.5 and the round music is
                    // silent. In round 5 (boss) the boss music is at 0.7 and the others are at 0.
                    Assert.Equal(0.5f, Music(s, "m_shopMusic").volume, 1);
                    Assert.True(Music(s, "m_shopMusic").isPlaying);
                    Assert.Equal(0f, Music(s, "m_roundMusic").volume, 1);
                }
                if (round == 5)
                {
                    Assert.Equal(0.7f, Music(s, "m_bossMusic").volume, 1);
                    Assert.Equal(0f, Music(s, "m_roundMusic").volume, 1);
                    Assert.Equal(0f, Music(s, "m_shopMusic").volume, 1);
                }
            }
            // The default sequence is three normal rounds, a shop and a boss, then it starts over
            // with a normal round.
            Assert.Equal(new[] { RoundType.NORMAL, RoundType.NORMAL, RoundType.NORMAL, RoundType.SHOP, RoundType.BOSS, RoundType.NORMAL },
                m_rounds.Select(r => r.Item2));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, m_rounds.Select(r => r.Item1));
            Assert.Equal(1.3f, s.Scaling.GetHealthMultipler(), 4);
            Assert.Equal(1.06f, s.Scaling.GetDamageMultipler(), 4);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Job02_Spawning_PairOutOfViewThenBossRoundPoolsBothBosses()
        {
            SurvivalScene s = Scene(RoundType.NORMAL, RoundType.BOSS);
            NextRound(2f);
            Host.Step(10);
            Enemy[] pair = Enemies();
            Assert.Equal(2, pair.Length);
            Assert.All(pair, e => Assert.StartsWith("Melee Enemy", e.name));
            // The two melee enemies spawn 3 apart, both outside the camera's view.
            Assert.Equal(3f, Mathf.Abs(pair[0].transform.position.x - pair[1].transform.position.x), 1);
            Assert.All(pair, e => Assert.False(InView(e.transform.position)));

            KillAll();
            NextRound();
            Enemy[] bosses = Enemies();
            Assert.Equal(new[] { "Gaia(Clone)", "Void(Clone)" }, bosses.Select(b => b.name).OrderBy(n => n));
            Assert.True(s.BossHealthBar.activeSelf);
            // The boss bar's maximum is the sum of both bosses' maxima.
            Assert.Equal(bosses.Sum(b => b.GetMaxHealth()), s.BossHealth.GetMaxHealth());
            // The bosses wake before RoundChanged, so they carry round 1's scaling: 2 x (int)(400 x 1.05).
            Assert.Equal(838, s.BossHealth.GetHealth());
            bool died = false;
            s.BossHealth.HasDied.AddListener(() => died = true);
            Enemy gaia = bosses.First(b => b.name.StartsWith("Gaia")), voidBoss = bosses.First(b => b.name.StartsWith("Void"));
            // 838 − 319 = 519. Killing Void removes its remaining 419, leaving 100, which is
            // 100/838 of the bar. HasDied fires only when Gaia's last 100 go.
            gaia.TakeDamage(319);
            Assert.Equal(519, s.BossHealth.GetHealth());
            voidBoss.TakeDamage(voidBoss.GetHealth());
            Assert.Equal(100, s.BossHealth.GetHealth());
            Assert.Equal(100f / 838f, s.BossHealth.GetHealthPercentage(), 4);
            Assert.False(died);
            gaia.TakeDamage(100);
            Assert.True(died);
            Assert.Empty(Host.Exceptions);
        }

        static bool InView(Vector3 _p)
        {
            // Only the horizontal screen position is checked; 0 and Screen.width themselves count
            // as in view.
            float x = Camera.main.WorldToScreenPoint(_p).x;
            return x >= 0f && x <= Screen.width;
        }

        // 2 + round² · 0.03 points (floored) spent on the kinds unlocked by that round; fliers at a quarter of the
        // area's height above its middle, walkers dropped from y 25; always outside the camera's view.
        [Fact]
        public void Spawn_SpendsRoundPointsOnUnlockedKinds_FliersHigh_OutOfView()
        {
            SurvivalScene s = Quiet();
            var seen = new Dictionary<Enemy, Vector3>();
            // Starts the spawn coroutine _times times and watches 120 frames. It records each
            // enemy's position on the first frame it is seen.
            void Run(int _round, int _times)
            {
                for (int i = 0; i < _times; i++) s.Spawner.StartCoroutine(s.Spawner.Spawn(_round));
                for (int f = 0; f < 120; f++)
                {
                    Host.Step();
                    foreach (Enemy e in Enemies()) if (!seen.ContainsKey(e)) seen[e] = e.transform.position;
                }
            }
            Run(1, 4);
            // Round 1: 2 + 0.03 floors to 2 points, so four spawns make 8 melee enemies.
            Assert.Equal(8, seen.Count);
            Assert.All(seen.Keys, e => Assert.StartsWith("Melee Enemy", e.name));

            seen.Clear();
            KillAll();
            // Round 10: 2 + 100 × 0.03 = 5 points per spawn, 20 over four spawns, with a flier
            // costing 2 and the other kinds 1.
            Run(10, 4);
            int Cost(Enemy e) => e.name.StartsWith("Flyer") ? 2 : 1;
            Assert.Equal(4 * 5, seen.Keys.Sum(Cost));
            Assert.Contains(seen.Keys, e => e.name.StartsWith("Flyer"));
            Assert.Contains(seen.Keys, e => e.name.StartsWith("Ranged"));
            Assert.All(seen, p => Assert.Equal(p.Key.name.StartsWith("Flyer") ? 10.5f : 25f, p.Value.y, 3));
            Assert.All(seen.Values, p => Assert.False(InView(p)));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Job03_ShopRound_ShowsStopsTimerAndFClosesIt()
        {
            SurvivalScene s = Scene(RoundType.NORMAL, RoundType.SHOP, RoundType.NORMAL);
            NextRound(2f);
            Host.StepSeconds(2.5f);
            KillAll();
            NextRound();
            Assert.Equal((2, RoundType.SHOP), m_rounds[1]);
            Assert.True(s.ShopUI.activeSelf);
            // While the shop is open the game timer and its text stay frozen for 4 s, and no new
            // round starts.
            float time = s.Game.m_time;
            string shown = s.TimeText.text;
            Host.StepSeconds(4f);
            Assert.Equal(time, s.Game.m_time);
            Assert.Equal(shown, s.TimeText.text);
            Assert.Equal(2, m_rounds.Count);

            Host.TapKey(KeyCode.F);
            Assert.False(s.ShopUI.activeSelf);
            // F closes the shop; the next round then comes within 2 s and the timer runs again.
            NextRound(2f);
            Assert.Equal((3, RoundType.NORMAL), m_rounds[2]);
            Assert.True(s.Game.m_time > time);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Shop_InRoundOne_FDoesNotCloseIt()
        {
            SurvivalScene s = Scene(RoundType.SHOP, RoundType.NORMAL);
            NextRound(2f);
            Assert.True(s.ShopUI.activeSelf);
            // In round 1 the shop stays open through F and three more seconds, with no round after
            // it.
            Host.TapKey(KeyCode.F);
            Host.StepSeconds(3f);
            Assert.True(s.ShopUI.activeSelf);
            Assert.Single(m_rounds);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Shop_BuyTakesRarityScaledGoldIntoASlot_UnpaidChangesNothing()
        {
            SurvivalScene s = Quiet();
            s.Inventory.AddSouls(10);
            // Each paid purchase is preceded by AddSouls(10). It costs 40 × 2 gold and puts a
            // separate "Frost Edge" item, not the scene's legendary sword, into weapon slot 2.
            s.ShopButtons[0].onClick.Invoke();
            Assert.Equal(500 - 40 * 2, s.Inventory.Gold);
            SO_EquippedWeaponBase bought = s.Inventory.GetEquippedWeapon2();
            Assert.Equal("Frost Edge", bought.GetItemName());
            Assert.NotSame(s.LegendarySword, bought);
            // With no souls added, this click leaves gold at 420 and slot 2 unchanged.
            s.ShopButtons[0].onClick.Invoke();
            Assert.Equal(420, s.Inventory.Gold);
            Assert.Same(bought, s.Inventory.GetEquippedWeapon2());
            s.Inventory.AddSouls(10);
            // Buying again replaces the item in slot 2 and drops the earlier one at the
            // inventory's position.
            s.ShopButtons[0].onClick.Invoke();
            DroppedItem dropped = Object.FindObjectsOfType<DroppedItem>().Single(d => d.GetItem() == bought);
            Assert.Equal(s.Inventory.transform.position, dropped.transform.root.position);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Job04_Pause_EscapeTogglesMenuTimeAudioCursor_ClosesWeaponSelect()
        {
            SurvivalScene s = Quiet();
            // The cursor is hidden during play. Pausing stops time and audio and shows the cursor
            // confined; the game timer holds for 30 frames.
            Assert.False(Cursor.visible);
            Host.TapKey(KeyCode.Escape);
            Assert.True(s.PauseMenu.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(AudioListener.pause);
            Assert.True(Cursor.visible);
            Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
            float time = s.Game.m_time;
            Host.Step(30);
            Assert.Equal(time, s.Game.m_time);

            // Escape again restores time, audio and a hidden, locked cursor.
            Host.TapKey(KeyCode.Escape);
            Assert.False(s.PauseMenu.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(AudioListener.pause);
            Assert.False(Cursor.visible);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

            s.Inventory.PickupWeapon(s.Dagger, 2);
            // The weapon select menu also stops time. Escape closes it without opening the pause
            // menu.
            s.Game.SetupWeaponSelectMenu(s.DroppedBow);
            Assert.True(s.WeaponSelect.gameObject.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Host.TapKey(KeyCode.Escape);
            Assert.False(s.WeaponSelect.gameObject.activeSelf);
            Assert.False(s.PauseMenu.activeSelf);
            Assert.Equal(1f, Time.timeScale);

            s.Game.SetupWeaponSelectMenu(s.DroppedBow);
            // Both attack buttons pressed in the same frame with the menu open: after that frame
            // time runs again and the dagger is still in slot 2.
            Host.PressButton("Attack1");
            Host.PressButton("Attack2");
            Host.Step();
            Assert.Same(s.Dagger, s.Inventory.GetEquippedWeapon2());
            Assert.False(s.PauseMenu.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Job05_PlayerHitAndDeath_HudFlashStun_DeathEffectsAndTime()
        {
            SurvivalScene s = Quiet();
            SpriteRenderer sprite = s.Player.GetSpriteRenderer();
            Color original = sprite.color;
            // 10 damage shows 90/100 and fill 0.9, turns the sprite red and the hit flash opaque.
            // Two frames later the player is stunned, and by 0.3 s all three are undone.
            s.Player.ReceiveAttack(new AttackEffects(10));
            Assert.Equal("90/100", s.HealthText.text);
            Assert.Equal(0.9f, s.HealthFill.fillAmount, 4);
            Assert.Equal(Color.red, sprite.color);
            Assert.Equal(1f, s.HitFlash.alpha);
            Host.Step(2);
            Assert.Same(s.Stunned, s.Abilities.GetCurrentModule());
            Host.StepSeconds(0.3f);
            Assert.Equal(original, sprite.color);
            Assert.Equal(0f, s.HitFlash.alpha);
            Assert.NotSame(s.Stunned, s.Abilities.GetCurrentModule());

            // 95 damage exceeds the remaining 90. The death effect appears at once; the next frame
            // the player object is destroyed and the game over panel is shown.
            s.Player.ReceiveAttack(new AttackEffects(95));
            Assert.True(Exists("Player Death(Clone)"));
            Host.Step();
            Assert.True(s.Player == null);
            Assert.True(s.GameOverPanel.activeSelf);
            // Time runs at 0.1 after death and Escape does not pause. It is still 0.1 after 4.5 s
            // of steps and 0 after 5.1 s.
            Assert.Equal(0.1f, Time.timeScale, 4);
            Host.TapKey(KeyCode.Escape);
            Assert.False(s.PauseMenu.activeSelf);
            Host.StepSeconds(4.5f);
            Assert.Equal(0.1f, Time.timeScale, 4);
            Host.StepSeconds(0.6f);
            Assert.Equal(0f, Time.timeScale);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Immunity_BlocksDamageAndLaunchUntilItEnds()
        {
            SurvivalScene s = Quiet();
            Vector2 resting = s.Controller.GetCollider().GetVelocity();
            // For 0.5 s neither ReceiveAttack nor TakeDamage with a push changes health or
            // velocity.
            s.Player.SetImmunity(0.5f);
            s.Player.ReceiveAttack(new AttackEffects(10));
            s.Player.TakeDamage(10, new Vector3(6f, 9f, 0f));
            Assert.Equal(100, s.Player.GetHealth());
            Assert.Equal(resting, s.Controller.GetCollider().GetVelocity());
            Host.StepSeconds(0.55f);
            // Once immunity ends, the same call takes 10 health and sets the collider velocity to
            // exactly the given (6, 9).
            s.Player.TakeDamage(10, new Vector3(6f, 9f, 0f));
            Assert.Equal(90, s.Player.GetHealth());
            Assert.Equal(new Vector2(6f, 9f), s.Controller.GetCollider().GetVelocity());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Job06_Mana_MultipliersRegenSoulsMagicSpend()
        {
            SurvivalScene s = SurvivalScene.Build();
            s.Game.StopAllCoroutines();
            // Set before the first Step. The multipliers raise only the maxima, to 150 mana and
            // 200 health, while current values stay at 100.
            Host.Set(s.Stats, "m_manaMultiplier", 1.5f);
            Host.Set(s.Stats, "m_healthMultiplier", 2f);
            s.Inventory.PickupWeapon(s.FireBlast, 2);
            Host.Step();
            Assert.Equal("100/150", s.ManaText.text);
            Assert.Equal(100f / 150f, s.ManaFill.fillAmount, 4);
            Assert.Equal("100/200", s.HealthText.text);

            // Mana regenerates by 1 per second: it reaches 101 within 1.2 s, then 102 one second
            // later.
            Assert.True(StepUntil(() => s.Player.GetMana() == 101f, 1.2f));
            float tick = Time.time;
            Assert.True(StepUntil(() => s.Player.GetMana() == 102f, 1.2f));
            Assert.Equal(1f, Time.time - tick, 1);

            // One soul particle hitting the player adds 4 mana (102 → 106) and one soul.
            Host.SendParticleCollision(s.SoulParticles, s.PlayerObject);
            Assert.Equal(106f, s.Player.GetMana());
            Assert.Equal("1", s.SoulsText.text);
            Tap("Attack2");
            Host.SendAnimationEvent(s.SpriteObject, "SendAnimationEvent", "FireBlast");
            // The fire blast event spends nothing at once; 0.25 s later 20 is gone: 86/150.
            Assert.Equal(106f, s.Player.GetMana());
            Host.StepSeconds(0.25f);
            Assert.Equal("86/150", s.ManaText.text);
            Assert.Equal(86f / 150f, s.ManaFill.fillAmount, 4);
            Assert.Empty(Host.Exceptions);
        }

        // The clamp lifts negative mana to zero and caps at max; UseMana takes the full cost while above zero only.
        // A ManaComponent refills from zero.
        [Fact]
        public void Mana_ClampedBothEnds_UseManaBlockedAtZero()
        {
            Player p = Quiet().Player;
            // At 100 of 100, adding 4 changes nothing. Then 90 and 30 are taken in full, down to
            // −20. At −20 a use of 5 is refused, and adding 1 gives −19, which is lifted to 0.
            p.AddMana(4);
            Assert.Equal(100f, p.GetMana());
            p.UseMana(90);
            p.UseMana(30);
            Assert.Equal(-20f, p.GetMana());
            p.UseMana(5);
            Assert.Equal(-20f, p.GetMana());
            p.AddMana(1);
            Assert.Equal(0f, p.GetMana());

            ManaComponent m = new GameObject("Mana").AddComponent<ManaComponent>();
            Host.Set(m, "m_MaxMana", 10);
            // A new component with maximum 10 goes from 0 to 4.
            m.AddMana(4);
            Assert.Equal(4f, m.GetMana());
        }

        // A UI element anchored away from its parent's pivot moves and reverses by its anchored position.
        [Fact]
        public void UIAnimMove_ReverseReturnsToTheAnchoredStart()
        {
            Quiet();
            RectTransform panel = new GameObject("Panel").AddComponent<RectTransform>(), rect = new GameObject("Move").AddComponent<RectTransform>();
            panel.sizeDelta = new Vector2(400f, 200f);
            rect.SetParent(panel, false);
            // With both anchors at zero the element is anchored to the panel's bottom-left corner,
            // so the start (10, 20) and end (10, 120) are measured from there.
            rect.anchorMin = rect.anchorMax = Vector2.zero;
            rect.anchoredPosition = new Vector2(10f, 20f);
            UIAnimMove move = rect.gameObject.AddComponent<UIAnimMove>();
            Host.Set(move, "m_endPosition", new Vector3(10f, 120f, 0f));
            // One frame lets the component start up before Move is called.
            Host.Step();
            move.Move();
            Host.StepSeconds(0.3f);
            Assert.Equal(new Vector2(10f, 120f), rect.anchoredPosition);
            move.Reverse();
            Host.StepSeconds(0.3f);
            Assert.Equal(new Vector2(10f, 20f), rect.anchoredPosition);
        }

        [Fact]
        public void Job07_HealthPotion_Heals50WhenHurt()
        {
            SurvivalScene s = Quiet();
            Assert.Equal("x3", s.PotionsText.text);
            // 70 damage leaves 30. The 0.3 s wait lets the stun end, then a potion adds 50 (30 →
            // 80) and uses one of three.
            s.Player.ReceiveAttack(new AttackEffects(70));
            Host.StepSeconds(0.3f);
            Tap("HealthPotion");
            Assert.Equal("80/100", s.HealthText.text);
            Assert.Equal("x2", s.PotionsText.text);
            Assert.True(Playing("Potion"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Potion_RefusedWithinASecondAtFullHealthOrWithNone()
        {
            SurvivalScene s = Quiet();
            s.Player.ReceiveAttack(new AttackEffects(70));
            Host.StepSeconds(0.3f);
            Tap("HealthPotion");
            // A second potion at once is refused. One second later one heals 80 → 100, capped at
            // the maximum.
            Tap("HealthPotion");
            Assert.Equal(80, s.Player.GetHealth());
            Host.StepSeconds(1f);
            Tap("HealthPotion");
            Assert.Equal(100, s.Player.GetHealth());
            Assert.Equal("x1", s.PotionsText.text);
            Host.StepSeconds(1.1f);
            // At full health the press uses no potion: the count stays x1.
            Tap("HealthPotion");
            Assert.Equal("x1", s.PotionsText.text);

            // With the count lowered to 0, a hurt player at 90 cannot drink.
            s.Inventory.ModifyHealthPotionsAmount(-1);
            s.Player.ReceiveAttack(new AttackEffects(10));
            Host.StepSeconds(1.1f);
            Tap("HealthPotion");
            Assert.Equal(90, s.Player.GetHealth());
            Assert.Equal("x0", s.PotionsText.text);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Job26_HudAndPauseInventory_IconsColoursCountersInspectSwitch()
        {
            SurvivalScene s = Quiet();
            Assert.Same(s.Sword.GetItemUISprite(), s.Weapon1Icon.sprite);
            Assert.Equal(Common, s.Weapon1BG.color);
            Assert.Same(s.ThrowingKnife.GetItemUISprite(), s.AbilityIcon.sprite);
            Assert.Equal(Common, s.AbilityBG.color);
            Assert.Equal("500", s.GoldText.text);
            Assert.Equal("0", s.SoulsText.text);
            Assert.Equal("x3", s.PotionsText.text);
            // Gold text follows AddGold (500 + 25), and picking up the legendary sword sets slot
            // 2's icon and the legendary background.
            s.Inventory.AddGold(25);
            Assert.Equal("525", s.GoldText.text);
            s.Inventory.PickupWeapon(s.LegendarySword, 2);
            Assert.Same(s.LegendarySword.GetItemUISprite(), s.Weapon2Icon.sprite);
            Assert.Equal(Legendary, s.Weapon2BG.color);
            Host.StepSeconds(2.5f);
            // About 2.67 s have passed counting Quiet's 10 frames; the timer shows whole seconds,
            // 00:02.
            Assert.Equal("00:02", s.TimeText.text);

            Host.TapKey(KeyCode.Escape);
            Image Icon(string _field) => Host.Get<Image>(s.PauseInventory, _field);
            WeaponInspector inspector = Host.Get<WeaponInspector>(s.PauseInventory, "m_weaponInspector");
            TextMeshProUGUI Text(string _field) => Host.Get<TextMeshProUGUI>(inspector, _field);
            Assert.Same(s.Sword.GetItemUISprite(), Icon("m_weapon1Sprite").sprite);
            Assert.Same(s.LegendarySword.GetItemUISprite(), Icon("m_weapon2Sprite").sprite);
            Assert.Equal(Legendary, Icon("m_weapon2SpriteBG").color);
            Assert.Same(s.ThrowingKnife.GetItemUISprite(), Icon("m_thrownWeaponSprite").sprite);
            Assert.Same(s.Potion.GetItemUISprite(), Icon("m_potionSprite").sprite);
            Assert.Equal(Common, Icon("m_potionSpriteBG").color);
            Assert.False(inspector.gameObject.activeSelf);
            Assert.True(s.SwitchButton.gameObject.activeSelf);

            // Inspecting slot 2 shows the legendary sword as "Frost Edge", damage 25 and one
            // passive per line, each ending in a newline. The inspector is placed at x −230.
            s.InspectButtons[1].onClick.Invoke();
            Assert.True(inspector.gameObject.activeSelf);
            Assert.Equal("Frost Edge", Text("m_itemTitle").text);
            Assert.Equal(Legendary, Text("m_itemTitle").color);
            Assert.Equal("Dmg : 25", Text("m_weaponDamage").text);
            Assert.Equal("Cold\nStun\n", Text("m_weaponPassives").text);
            Assert.Equal(-230f, inspector.transform.localPosition.x);
            // Hovering buy button 1 shows "Double Jump" in the epic colour with no passives, and
            // moves the inspector to x 230.
            s.BuyButtons[1].GetComponent<UIHover>().OnPointerEnter(new PointerEventData(EventSystem.current));
            Assert.Equal("Double Jump", Text("m_itemTitle").text);
            Assert.Equal(Epic, Text("m_itemTitle").color);
            Assert.Equal("", Text("m_weaponPassives").text);
            Assert.Equal(230f, inspector.transform.localPosition.x);

            // Switching updates both the pause inventory and the HUD. Slot 2's background turns
            // common because it now holds the sword.
            s.SwitchButton.onClick.Invoke();
            Assert.Same(s.LegendarySword, s.Inventory.GetEquippedWeapon1());
            Assert.Same(s.LegendarySword.GetItemUISprite(), Icon("m_weapon1Sprite").sprite);
            Assert.Equal(Common, Icon("m_weapon2SpriteBG").color);
            Assert.Same(s.LegendarySword.GetItemUISprite(), s.Weapon1Icon.sprite);
            Assert.Empty(Host.Exceptions);
        }

        // Without a second weapon the switch button is hidden and inspecting the empty slot shows nothing.
        [Fact]
        public void PauseInventory_EmptySlot_NoInspectNoSwitch()
        {
            SurvivalScene s = Quiet();
            Host.TapKey(KeyCode.Escape);
            Assert.False(s.SwitchButton.gameObject.activeSelf);
            s.InspectButtons[1].onClick.Invoke();
            Assert.False(Host.Get<WeaponInspector>(s.PauseInventory, "m_weaponInspector").gameObject.activeSelf);
            // Inspecting the filled slot 1 does open the inspector.
            s.InspectButtons[0].onClick.Invoke();
            Assert.True(Host.Get<WeaponInspector>(s.PauseInventory, "m_weaponInspector").gameObject.activeSelf);
            Assert.Empty(Host.Exceptions);
        }
    }
}
