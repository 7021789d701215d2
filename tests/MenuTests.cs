// Main-menu jobs 28-33 through MenuScene.Build(), driven as the host: wallet, UI clicks, keys, frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LootLocker.Requests;
using MetaMask;
using MetaMask.Models;
using MetaMask.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    public class MenuTests
    {
        /// <summary>
        /// Two wallet accounts that differ only in the last digit, so a test can mint to an account
        /// that is not the connected one. The tests also pass an address to Account as the
        /// LootLocker email.
        /// </summary>
        const string Me = "0x7e57000000000000000000000000000000000001", Other = "0x7e57000000000000000000000000000000000002";

        // The scene after its first frame: the news guest session has come and gone.
        static MenuScene Menu()
        {
            MenuScene m = MenuScene.Build();
            // Job30 and the news-failure test call MenuScene.Build without this step. That lets
            // them add messages and listeners before the first frame starts the fetch. Every other
            // test starts after the fetch has finished.
            Host.Step();
            return m;
        }

        static void Connect(string _account = Me)
        {
            // HostAccount is the address the wallet reports on Connect. The step gives the menu
            // one frame to react: the splicer check, then the LootLocker login or the username
            // screen.
            MetaMaskUnity.Instance.Wallet.HostAccount = _account;
            MetaMaskUnity.Instance.Connect();
            Host.Step();
        }

        static void Click(Component _c)
        {
            // Invokes onClick directly instead of sending pointer events, then steps one frame so
            // that work started by the click can run. Tests that need to see an effect before any
            // frame passes call onClick.Invoke themselves.
            _c.GetComponent<Button>().onClick.Invoke();
            Host.Step();
        }

        // A player who played before (on the server only): account, name, scores, storage; session closed again.
        static void Account(string _email, string _name, int _round = 0, int _souls = 0, string _splicers = null)
        {
            // The email is also used as the password, so a later
            // WhiteLabelLoginAndStartSession(email, email, ...) reaches the same account. Every
            // callback is discarded.
            LootLockerSDKManager.WhiteLabelSignUp(_email, _email, _ => { });
            LootLockerSDKManager.WhiteLabelLoginAndStartSession(_email, _email, false, _ => { });
            LootLockerSDKManager.SetPlayerName(_name, _ => { });
            // Scores are only submitted when positive, so 0 means no entry on that board. For
            // example, Account(Me, "Neo", 0, 100) has no round row until a game submits one.
            if (_round > 0) LootLockerSDKManager.SubmitScore("", _round, "roundLeaderboard", _ => { });
            if (_souls > 0) LootLockerSDKManager.SubmitScore("", _souls, "soulsLeaderboard", _ => { });
            if (_splicers != null) LootLockerSDKManager.UpdateOrCreateKeyValue("splicersUsed", _splicers, _ => { });
            // Ends the session so that the SDK is uninitialised again, and the menu logs in as it
            // would for a returning player.
            LootLockerSDKManager.EndSession(_ => { });
        }

        static string Stored(string _key)
        {
            string value = "no session";
            // The result is read right after the call, so it only shows if the callback has
            // already run. A failed request keeps "no session". A successful one gives the stored
            // value, or null when the key is absent, as Login_EmptyUsername_DoesNothing expects.
            LootLockerSDKManager.GetSingleKeyPersistentStorage(_key, r => value = r.success ? r.payload?.value : value);
            return value;
        }

        static int Balance(string _contract)
        {
            // eth_call data is a four-byte selector followed by Me's address without "0x",
            // left-padded with zeros to 64 hex digits.
            var call = new { to = _contract, data = "0x70a08231" + Me.Substring(2).PadLeft(64, '0') };
            string word = MetaMaskUnity.Instance.Wallet.Request(new MetaMaskEthereumRequest { Method = "eth_call", Parameters = new object[] { call, "latest" } }).Result.GetString();
            // The 64-digit result word is mostly leading zeros, so a balance of 1 parses to 1. A
            // value above int.MaxValue would throw OverflowException.
            return int.Parse(word.Substring(2), NumberStyles.HexNumber);
        }

        /// <summary>
        /// Each child of the board becomes one string: all of its TextMeshProUGUI texts joined by
        /// spaces in child order. For example, rank, name and score give "1 P11 22".
        /// </summary>
        static string[] Rows(Transform _board) => Enumerable.Range(0, _board.childCount)
            .Select(i => string.Join(" ", _board.GetChild(i).GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text))).ToArray();

        // Console lines while alive (the Debug stand-in writes there), with an optional hook on each line.
        sealed class Log : TextWriter
        {
            /// <summary>
            /// Captured when the Log is constructed, before SetOut replaces it, and put back on
            /// Dispose. This way nested or later output goes back to whatever writer was active
            /// before.
            /// </summary>
            readonly TextWriter m_old = Console.Out;
            public readonly List<string> Lines = new List<string>();
            public Action<string> OnLine;
            public Log() { Console.SetOut(this); }
            public override Encoding Encoding => Encoding.UTF8;
            /// <summary>
            /// Only WriteLine(string) is captured. Each line is stored, then passed to OnLine,
            /// which may act in the middle of a frame.
            /// </summary>
            public override void WriteLine(string _line) { Lines.Add(_line); OnLine?.Invoke(_line); }
            /// <summary>
            /// Restores the previous Console.Out whatever _disposing is, so output from later tests
            /// is not captured here.
            /// </summary>
            protected override void Dispose(bool _disposing) { Console.SetOut(m_old); }
        }

        [Fact]
        public void Job28_WalletLogin_SignUpNameWelcomeLogout()
        {
            MenuScene m = Menu();
            // Mint returns the new token id. The stored splicersUsed value is later compared with
            // it as text.
            string splicer = MetaMaskChain.Mint(MenuScene.SplicerContract, Me).ToString();
            Connect();
            // A wallet that holds a splicer but has no LootLocker account lands on the username
            // screen.
            Assert.True(m.UsernameNotFoundScreen.activeSelf);
            Assert.False(m.SplicersFoundScreen.activeSelf);

            m.UsernameInput.text = "Neo";
            // The Return key submits the typed name, just as SubmitNameButton does.
            Host.TapKey(KeyCode.Return);
            Assert.True(m.WelcomeScreen.activeSelf);
            Assert.False(m.UsernameNotFoundScreen.activeSelf);
            Assert.Equal("Neo", m.WelcomeUsername.text);
            Assert.Equal(splicer, Stored("splicersUsed"));

            // Invoked without a step, so the wallet disconnect, the session end and the hidden
            // welcome screen must all happen within the click.
            m.LogoutButton.onClick.Invoke();
            Assert.Null(MetaMaskUnity.Instance.Wallet.SelectedAddress);
            Assert.False(LootLockerSDKManager.CheckInitialized());
            Assert.False(m.WelcomeScreen.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Login_AccountExists_SignUpRefusedLogsInWithStoredNameAndMergesSplicers()
        {
            MenuScene m = Menu();
            // The stored list is "5;1" and the two mints below give ids 1 and 2. The expected
            // result is the union 1, 2, 5, with the duplicate 1 kept once. The values are sorted
            // because the merge order is not checked.
            Account(Me, "Trinity", _splicers: "5;1");
            MetaMaskChain.Mint(MenuScene.SplicerContract, Me);
            MetaMaskChain.Mint(MenuScene.SplicerContract, Me);
            Connect();
            Assert.True(m.WelcomeScreen.activeSelf);
            Assert.False(m.UsernameNotFoundScreen.activeSelf);
            Assert.Equal("Trinity", m.WelcomeUsername.text);
            Assert.Equal(new[] { "1", "2", "5" }, Stored("splicersUsed").Split(';').OrderBy(s => s));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Login_EmptyUsername_DoesNothing()
        {
            MenuScene m = Menu();
            MetaMaskChain.Mint(MenuScene.SplicerContract, Me);
            Connect();
            m.UsernameInput.text = "";
            m.SubmitNameButton.onClick.Invoke();
            Assert.True(m.UsernameNotFoundScreen.activeSelf);
            Assert.False(m.WelcomeScreen.activeSelf);
            string name = "?";
            // The name stays empty and the key below is null rather than "no session". So a
            // session is open, but the empty submit wrote nothing.
            LootLockerSDKManager.GetPlayerName(r => name = r.name);
            Assert.True(string.IsNullOrEmpty(name));
            Assert.Null(Stored("splicersUsed"));
        }

        [Fact]
        public void Login_WalletWithoutSplicer_NeverReachesLootLocker()
        {
            MenuScene m = Menu();
            // Other owns the splicer, and Me only owns a token from the weapon contract. Neither
            // counts as a splicer for the connected account.
            MetaMaskChain.Mint(MenuScene.SplicerContract, Other);
            MetaMaskChain.Mint(ContractInteractions.MintWeapon().To, Me);
            Connect();
            Assert.Empty(m.MetaMaskLogin.GetSplicerIDs());
            Assert.False(m.SplicersFoundScreen.activeSelf || m.UsernameNotFoundScreen.activeSelf || m.WelcomeScreen.activeSelf);
            Assert.False(LootLockerSDKManager.CheckInitialized());
            bool accountMade = true;
            // Logging in with Me's credentials fails, which shows that no account was ever created
            // for this wallet.
            LootLockerSDKManager.WhiteLabelLoginAndStartSession(Me, Me, false, r => accountMade = r.success);
            Assert.False(accountMade);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Login_MenuAgainAfterAGame_OnlyTheLoadedMenuLogsIn()
        {
            Menu();
            SurvivalScene.Build(true);
            // The first menu came from Menu(). After a game scene and a second menu are built,
            // exactly one login line may appear, so only the menu built last reacts to the wallet.
            MenuScene m = MenuScene.Build(true);
            Host.Step();
            Account(Me, "Neo");
            MetaMaskChain.Mint(MenuScene.SplicerContract, Me);
            using (var log = new Log())
            {
                Connect();
                Assert.Single(log.Lines, l => l == "Log: Successfully logged in");
            }
            Assert.True(m.WelcomeScreen.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Job29_MenuLeaderboards_TopTenInRankOrderAndPlayersBests()
        {
            MenuScene m = Menu();
            // Players P1 to P11 have round 2i and souls 20i. Neo's 15 sits below P11 22, P10 20,
            // P9 18 and P8 16, so Neo is rank 5. Ranks 6 to 10 are P7 to P3, which puts P3 with 6
            // at rank 10, and P2 and P1 fall off the top ten.
            for (int i = 1; i <= 11; i++) Account("p" + i, "P" + i, 2 * i, 20 * i);
            Account(Me, "Neo", 15, 150);
            MetaMaskChain.Mint(MenuScene.SplicerContract, Me);
            Connect();
            Click(m.LeaderboardsOption);
            Assert.True(m.LeaderboardsPanel.activeSelf);
            string[] round = Rows(m.RoundBoard), souls = Rows(m.SoulsBoard);
            Assert.Equal(10, round.Length);
            Assert.Equal(10, souls.Length);
            Assert.Equal(new[] { "1 P11 22", "5 Neo 15", "10 P3 6" }, new[] { round[0], round[4], round[9] });
            Assert.Equal(new[] { "1 P11 220", "5 Neo 150", "10 P3 60" }, new[] { souls[0], souls[4], souls[9] });
            // Ranks are shown as "Rank N", and the personal bests match the board rows.
            Assert.Equal("15 Rank 5 150 Rank 5 Neo", string.Join(" ", m.RoundBest.text, m.RoundRank.text, m.SoulsBest.text, m.SoulsRank.text, m.BoardUserName.text));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Job29_GameOver_TotalsGoToBothBoardsAndRanksShow_MenuAfterListsThem()
        {
            Menu();
            Account("ann", "Ann", 12, 300);
            // Neo starts with no round entry and 100 souls.
            Account(Me, "Neo", 0, 100);
            MetaMaskChain.Mint(MenuScene.SplicerContract, Me);
            Connect();
            SurvivalScene s = SurvivalScene.Build(true);
            // 1.5 seconds is long enough for round 1 to start.
            Host.StepSeconds(1.5f);
            Assert.Equal(1, s.Game.GetCurrentRound());
            s.Inventory.AddSouls(30);
            // The damage is far above any health, so the player dies, and one step shows the
            // game-over panel.
            s.Player.TakeDamage(100000);
            Host.Step();
            Assert.True(s.GameOverPanel.activeSelf);
            // The souls line shows 130, which is the 100 already on the board plus the 30
            // collected. So the game submits a running total, not just this game's gain. Round 1
            // ranks 2 behind Ann's 12.
            Assert.Equal("Highest Round Reached: 1|Rank: 2|Total Souls Collected: 130|Rank: 2",
                string.Join("|", s.RoundReached.text, s.RoundRank.text, s.SoulsCollected.text, s.SoulsRank.text));
            Assert.Empty(Host.Exceptions);

            // No new Connect: this menu lists Neo's updated bests under the session already in
            // place.
            MenuScene m = MenuScene.Build(true);
            Host.Step();
            Click(m.LeaderboardsOption);
            Assert.Equal(new[] { "1 Ann 12", "2 Neo 1" }, Rows(m.RoundBoard));
            Assert.Equal(new[] { "1 Ann 300", "2 Neo 130" }, Rows(m.SoulsBoard));
            Assert.Equal("1 Rank 2 130 Rank 2 Neo", string.Join(" ", m.RoundBest.text, m.RoundRank.text, m.SoulsBest.text, m.SoulsRank.text, m.BoardUserName.text));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Leaderboards_WithoutSession_ShowAndSubmitNothing()
        {
            MenuScene m = Menu();
            Account("ann", "Ann", 12, 300);
            int updates = 0;
            m.Leaderboards.OnLeaderboardUpdated.AddListener(_ => updates++);
            // Without a connected wallet there is no session: nothing is submitted, no update
            // event is raised, and the boards stay empty with rank 0.
            m.Leaderboards.UpdateScores(40, 6);
            Click(m.LeaderboardsOption);
            Assert.Equal(0, updates);
            Assert.Equal(0, m.RoundBoard.childCount + m.SoulsBoard.childCount);
            Assert.Equal("Rank 0 Rank 0", m.RoundRank.text + " " + m.SoulsRank.text);
            // A separate guest session reads the board directly. Only Ann is on it, which proves
            // the 40 was never submitted.
            LootLockerSDKManager.StartGuestSession(_ => { });
            LootLockerLeaderboardMember[] items = null;
            LootLockerSDKManager.GetScoreList("roundLeaderboard", 10, 0, r => items = r.items);
            Assert.Equal("Ann", Assert.Single(items).player.name);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Job30_News_GuestSessionFetchesMessagesAndEnds()
        {
            MenuScene m = MenuScene.Build();
            LootLockerServer.AddMessage("Season 2", "New bosses.");
            LootLockerServer.AddMessage("Maintenance", "Monday.");
            LootLockerGMMessage[] news = null;
            m.Messages.OnMessagesReceived.AddListener(x => news = x);
            Host.StepSeconds(0.5f);
            // Messages arrive in the order they were added, and the guest session is ended
            // afterwards.
            Assert.Equal(new[] { "Season 2", "Maintenance" }, news.Select(x => x.title));
            Assert.False(LootLockerSDKManager.CheckInitialized());
            Assert.False(m.NewsLoading.activeSelf);
            // After 0.5 seconds the news block has moved to y = 200, checked to one decimal place.
            Assert.Equal(200f, m.NewsMove.transform.localPosition.y, 1);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void News_FailureRaisesFailed_OpenSessionRaisesAlreadyInitialised()
        {
            int failed = 0, received = 0, already = 0;
            MenuScene m = MenuScene.Build();
            m.Messages.OnMessagesFailed.AddListener(() => failed++);
            m.Messages.OnMessagesReceived.AddListener(_ => received++);
            using (var log = new Log())
            {
                // The session drops between the guest login and the messages request.
                log.OnLine = l => { if (l.Contains("Guest Connected")) LootLockerSDKManager.EndSession(_ => { }); };
                Host.Step();
            }
            // A failed request raises OnMessagesFailed once, never OnMessagesReceived, and still
            // hides the loading indicator.
            Assert.Equal((1, 0), (failed, received));
            Assert.False(m.NewsLoading.activeSelf);

            m = MenuScene.Build();
            m.Messages.AlreadyInitialised.AddListener(() => already++);
            m.Messages.OnMessagesReceived.AddListener(_ => received++);
            // A session is already open when the menu's first frame runs. The menu raises
            // AlreadyInitialised, fetches nothing, and leaves that session open.
            LootLockerSDKManager.StartGuestSession(_ => { });
            Host.Step();
            Assert.Equal((1, 0), (already, received));
            Assert.True(LootLockerSDKManager.CheckInitialized());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Job31_Minting_WeaponAndPetThroughWallet_StepTextsChangeColour()
        {
            MenuScene m = Menu();
            Connect();
            Click(m.StoreOption);
            // Opening the store resets the step texts to StepNotReached.
            Assert.Equal(MenuScene.StepNotReached, m.ProcessingText.color);
            // Invoked without a step, so the wallet request and both colour changes complete
            // within the click itself.
            m.MintWeaponButton.onClick.Invoke();
            Assert.Equal(MenuScene.StepReached, m.ProcessingText.color);
            Assert.Equal(MenuScene.StepReached, m.CompleteText.color);
            m.MintPetButton.onClick.Invoke();
            Assert.Equal(1, Balance(ContractInteractions.MintWeapon().To));
            Assert.Equal(1, Balance(ContractInteractions.MintPet().To));

            // Escape closes the store, and reopening it sets both step texts back to the
            // not-reached colour.
            Host.TapKey(KeyCode.Escape);
            Click(m.StoreOption);
            Assert.Equal(MenuScene.StepNotReached, m.ProcessingText.color);
            Assert.Equal(MenuScene.StepNotReached, m.CompleteText.color);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void MintAbomination_PanelGrowsThenChestThenTitle()
        {
            MenuScene m = Menu();
            Connect();
            Click(m.StoreOption);
            m.MintAbominationButton.onClick.Invoke();
            Host.StepSeconds(0.25f);
            // After 0.25 seconds the panel width is still growing toward 500.
            Assert.InRange(m.AbominationPanel.sizeDelta.x, 1f, 499f);
            Host.StepSeconds(0.3f);
            // By 0.55 seconds in total it has reached 500 and the chest shows, but the title waits
            // a further 3 seconds.
            Assert.Equal(500f, m.AbominationPanel.sizeDelta.x, 1);
            Assert.True(m.Chest.gameObject.activeSelf);
            Assert.False(m.AbominationTitle.activeSelf);
            Host.StepSeconds(3f);
            Assert.True(m.AbominationTitle.activeSelf);
            Assert.Equal(1, Balance(ContractInteractions.MintAbomination().To));
            Host.TapKey(KeyCode.Escape);
            // Escape hides both the title and the chest.
            Assert.False(m.AbominationTitle.activeSelf || m.Chest.gameObject.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void Job32_SmallUI_VersionSelectUrlHoverEnableKeysDestroy()
        {
            MenuScene m = Menu();
            Assert.Equal(Application.version, m.Version.GetComponent<TextMeshProUGUI>().text);
            // PlayOption is the selected object when the menu starts.
            Assert.Same(m.PlayOption.gameObject, EventSystem.current.currentSelectedGameObject);
            using (var log = new Log())
            {
                m.WebsiteOption.GetComponent<Button>().onClick.Invoke();
                // The captured log shows the URL that the Website button opened.
                Assert.Contains("OpenURL: " + MenuScene.WebsiteURL, log.Lines);
            }
            // The hover handlers are called directly with fresh PointerEventData, and they toggle
            // the tooltip on enter and exit.
            m.WebsiteHover.OnPointerEnter(new PointerEventData(m.EventSystem));
            Assert.True(m.WebsiteTooltip.activeSelf);
            m.WebsiteHover.OnPointerExit(new PointerEventData(m.EventSystem));
            Assert.False(m.WebsiteTooltip.activeSelf);

            Click(m.StoreOption);
            Host.StepSeconds(0.5f);
            // After 0.5 seconds the store has faded in to an alpha of 1, checked to two decimal
            // places.
            Assert.Equal(1f, m.StorePanel.GetComponent<CanvasGroup>().alpha, 2);
            Host.TapKey(KeyCode.Escape);
            Assert.False(m.StorePanel.activeSelf);

            int destroyed = 0;
            m.NewsLoadingDestroy.m_OnDestroy.AddListener(() => destroyed++);
            // Unity defers Object.Destroy until the end of the frame, hence the step before
            // counting the OnDestroy event.
            UnityEngine.Object.Destroy(m.NewsLoading);
            Host.Step();
            Assert.Equal(1, destroyed);
            Assert.Empty(Host.Exceptions);
        }

        static int FreePort()
        {
            // Binding port 0 lets the operating system choose a free loopback port. The port is
            // read, then released for the caller to use.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void Job33_EnemyScalingTestAPI_PostsEthCallAndLogsResponseOrError()
        {
            GameObject scaling = SurvivalScene.Build().Scaling.gameObject;
            Host.Step();
            // The original server address is saved and restored in finally, so later tests are not
            // pointed at this listener.
            string server = UnityWebRequest.HostServer;
            int port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            try
            {
                UnityWebRequest.HostServer = "http://127.0.0.1:" + port;
                // Serves exactly one request on a background thread. It replies with a fixed JSON
                // result and returns the method and body for the asserts.
                Task<string> served = Task.Run(() =>
                {
                    HttpListenerContext c = listener.GetContext();
                    string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                    c.Response.OutputStream.Write(Encoding.UTF8.GetBytes("{\"result\":\"0x2a\"}"));
                    c.Response.Close();
                    return c.Request.HttpMethod + " " + body;
                });
                using (var log = new Log())
                {
                    Host.SendAnimationEvent(scaling, "Test");
                    // Two frames let the request go out and its response come back and be logged.
                    Host.Step(2);
                    Assert.True(served.Wait(10000));
                    Assert.StartsWith("POST ", served.Result);
                    // Substring(5) strips "POST " and leaves the JSON-RPC body.
                    System.Text.Json.JsonElement call = System.Text.Json.JsonDocument.Parse(served.Result.Substring(5)).RootElement;
                    Assert.Equal("eth_call", call.GetProperty("method").GetString());
                    Assert.Equal("0x00000000000000000000000000000000000000b2", call.GetProperty("params")[0].GetProperty("to").GetString());
                    Assert.Contains("Log: Response: {\"result\":\"0x2a\"}", log.Lines);
                }
                // With the listener stopped and the address moved to another free port with
                // nothing listening, the next request must fail.
                listener.Stop();
                UnityWebRequest.HostServer = "http://127.0.0.1:" + FreePort();
                using (var log = new Log())
                {
                    // SendMessage calls the same Test method directly instead of going through an
                    // animation event, and an error line must be logged.
                    scaling.SendMessage("Test");
                    Host.Step(2);
                    Assert.Contains(log.Lines, l => l.StartsWith("Error: Request error: "));
                }
            }
            finally
            {
                // Runs even when an assert throws, so the server address and the listener never
                // leak into other tests.
                UnityWebRequest.HostServer = server;
                listener.Close();
            }
            Assert.Empty(Host.Exceptions);
        }
    }
}
