// The main-menu scene as the scene file holds it: wallet login, LootLocker screens, news, leaderboards, the mint
// store and the small UI scripts, with their inspector values and persistent (inspector) event listeners.
using MetaMask.Unity.Samples;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the main-menu scene in code and returns every object and component it creates through
/// public fields. Build first either reloads the scene or resets the host and clears the static
/// login identity. It then creates a root with the camera, logo, wallet and LootLocker components,
/// and a canvas that holds the menu, login, news, leaderboard and store sections. Almost all
/// behaviour is connected through persistent listeners: clicks, key presses, hover, focus and
/// enable or disable events show and hide panels, or call named methods on the wallet and
/// LootLocker scripts. The root is activated as the last step, after every field and listener is in
/// place.
/// </summary>
public class MenuScene
{
    // The splicer collection the login checks; the mint contracts are ContractInteractions' own.
    public const string SplicerContract = "0x00000000000000000000000000000000005911CE";
    /// <summary>
    /// Given to OpenURLOnClick as its m_url on the Website option.
    /// </summary>
    public const string WebsiteURL = "https://example.com/game";

    /// <summary>
    /// Handles filled by Build as it goes, so callers can reach each created object or component
    /// without searching the hierarchy.
    /// </summary>
    public GameObject Root, Camera, Canvas;
    public EventSystem EventSystem;
    public MainMenuCam MenuCam;
    public ShineAnimation LogoShine;
    public SetVersionNumber Version;

    public MetaMaskLogin MetaMaskLogin;
    public MetaMaskDemo MetaMaskDemo;
    public MetaMaskTransactions Transactions;

    public LootLockerLogin Login;
    /// <summary>
    /// All three screens start inactive. MetaMaskLogin's OnSplicersFound shows the first one, and
    /// LootLockerLogin receives all three through the string-named fields Build sets on it.
    /// </summary>
    public GameObject SplicersFoundScreen, UsernameNotFoundScreen, WelcomeScreen;
    public LoadingAnimation LoginLoading;
    public TMP_InputField UsernameInput;
    public SelectOnEnable UsernameSelect;
    public KeyPressEvent SubmitNameKey;
    public Button SubmitNameButton, LogoutButton;
    public TextMeshProUGUI WelcomeUsername;
    public IncreaseOnEnable WelcomeGrow;

    public LootLockerGetMessages Messages;
    public UIAnimMove NewsMove;
    public GameObject NewsLoading;
    public OnDestroyEvent NewsLoadingDestroy;

    public LootLockerLeaderboards Leaderboards;
    public MenuLeaderboards MenuLeaderboards;
    public GameObject LeaderboardEntryPrefab, LeaderboardsPanel;
    public Transform RoundBoard, SoulsBoard;
    public TextMeshProUGUI RoundBest, RoundRank, SoulsBest, SoulsRank, BoardUserName;
    public KeyPressEvent LeaderboardsCloseKey;

    public MenuOption PlayOption, LeaderboardsOption, StoreOption, WebsiteOption;
    public MainMenuSelectionMarker PlayMarker, LeaderboardsMarker, StoreMarker, WebsiteMarker;
    public SelectOnEnable PlaySelect;
    public OpenURLOnClick OpenURL;
    public UIHover WebsiteHover;
    public GameObject WebsiteTooltip;

    public GameObject StorePanel;
    public UIAnimFade StoreFade;
    public EnableDisableEvents StoreEvents;
    public KeyPressEvent StoreCloseKey;
    public Button MintWeaponButton, MintPetButton, MintAbominationButton;
    public ScaleOnHover MintWeaponHover;
    public TextMeshProUGUI ProcessingText, CompleteText;
    public UIIncreaseNumber MintedCount;
    public MintAbomination MintAbomination;
    public RectTransform AbominationPanel;
    public GameObject AbominationTitle, NFTPopup;
    public StoreChestOpenAnim Chest;
    public UIAnimScaleUp PopupScale;

    /// <summary>
    /// Step colours for the store's transaction texts. MetaMaskTransactions receives both, and
    /// ProcessingText and CompleteText start in StepNotReached.
    /// </summary>
    public static readonly Color StepReached = new Color(0.3f, 1f, 0.4f), StepNotReached = new Color(0.5f, 0.5f, 0.5f);

    // A fresh world, or, after a game, the scene the game loads (the backend, chain, wallet and statics stay).
    public static MenuScene Build(bool _afterGame = false)
    {
        // The after-game path keeps whatever the host holds. The fresh path resets the host and,
        // unlike SurvivalScene.Build, also clears static values.
        if (_afterGame)
        {
            Host.LoadScene();
        }
        else
        {
            Host.Reset();
            // Clears the static login identity, which the after-game path leaves alone, so a fresh
            // build starts with no player ID or name.
            LootLockerLogin.PlayerID = LootLockerLogin.PlayerName = null;
        }
        var s = new MenuScene();
        // Every object below is parented under this root, which is activated only at the end of
        // Build.
        GameObject root = s.Root = global::Build.Scene("MainMenu");

        s.EventSystem = Add<EventSystem>(Obj("EventSystem", root));
        s.Camera = Obj("Main Camera", root, new Vector3(0, 0, -10));
        s.Camera.tag = "MainCamera";
        Add<Camera>(s.Camera);
        s.MenuCam = Add<MainMenuCam>(s.Camera, "m_time", 2f, "m_offset", new Vector3(0, 1, 0), "m_easeType", LeanTweenType.easeOutQuad);
        GameObject logo = Obj("Logo", root, new Vector3(0, 3, 0));
        Add<SpriteRenderer>(logo).sprite = global::Build.Sprite("logo");
        s.LogoShine = Add<ShineAnimation>(logo);

        // Wallet: the splicer check, the SDK sample's transaction sender and the mint texts' driver.
        GameObject wallet = Obj("MetaMask", root);
        s.MetaMaskLogin = Add<MetaMaskLogin>(wallet, "m_splicerContract", SplicerContract);
        s.MetaMaskDemo = Add<MetaMaskDemo>(wallet);
        // The two colours let MetaMaskTransactions recolour the processing and complete texts,
        // which the store section assigns to it further down.
        s.Transactions = Add<MetaMaskTransactions>(wallet, "m_stepReachedColor", StepReached, "m_stepNotReachedColor", StepNotReached);

        // LootLocker: leaderboards first, so their Awake has run when a session already open logs in at once.
        GameObject lootLocker = Obj("LootLocker", root);
        s.Leaderboards = Add<LootLockerLeaderboards>(lootLocker);
        s.MenuLeaderboards = Add<MenuLeaderboards>(lootLocker);
        s.Messages = Add<LootLockerGetMessages>(lootLocker);
        s.Login = Add<LootLockerLogin>(lootLocker);

        GameObject canvas = s.Canvas = UI("Canvas", root);
        s.Version = Add<SetVersionNumber>(Text("Version", canvas).gameObject);

        // Main menu options, each with its pulsing selection marker shown while focused.
        GameObject menu = UI("Menu", canvas);
        s.PlayOption = Option("Play", menu, out s.PlayMarker);
        s.PlaySelect = Add<SelectOnEnable>(s.PlayOption.gameObject);
        s.LeaderboardsOption = Option("Leaderboards", menu, out s.LeaderboardsMarker);
        s.StoreOption = Option("Store", menu, out s.StoreMarker);
        s.WebsiteOption = Option("Website", menu, out s.WebsiteMarker);
        // Only Website gets a click action here. Leaderboards and Store get theirs in their own
        // sections below, and Play gets none in this file because Option builds its button without
        // a listener.
        s.OpenURL = Add<OpenURLOnClick>(s.WebsiteOption.gameObject, "m_url", WebsiteURL);
        s.WebsiteHover = Add<UIHover>(s.WebsiteOption.gameObject);
        // The tooltip starts inactive. It changes state only through UIHover's hover and exit
        // listeners, which call SetActive with true and false.
        s.WebsiteTooltip = UI("Tooltip", s.WebsiteOption.gameObject, false);
        Text("Label", s.WebsiteTooltip, "Visit the website");
        On(s.WebsiteHover, "m_onHover", s.WebsiteTooltip, "SetActive", true);
        On(s.WebsiteHover, "m_onExit", s.WebsiteTooltip, "SetActive", false);

        // Login screens.
        GameObject login = UI("Login", canvas);
        // The screens start hidden. Only the splicers-found screen is switched on by a listener
        // here; the other two are driven by LootLockerLogin through its fields.
        s.SplicersFoundScreen = UI("SplicersFoundScreen", login, false);
        Text("Label", s.SplicersFoundScreen, "Splicer found! Logging in...");
        s.LoginLoading = Add<LoadingAnimation>(UI("Loading", s.SplicersFoundScreen));
        s.UsernameNotFoundScreen = UI("UsernameNotFoundScreen", login, false);
        Text("Label", s.UsernameNotFoundScreen, "Choose a username");
        GameObject input = UI("UsernameInput", s.UsernameNotFoundScreen);
        s.UsernameInput = Add<TMP_InputField>(input);
        s.UsernameSelect = Add<SelectOnEnable>(input);
        // The Submit button and the Return key on the same screen both call
        // LootLockerLogin.SetUsername, so either one submits the typed name.
        s.SubmitNameButton = Button("Submit", s.UsernameNotFoundScreen, s.Login, "SetUsername");
        s.SubmitNameKey = Add<KeyPressEvent>(s.UsernameNotFoundScreen, "m_key", KeyCode.Return);
        On(s.SubmitNameKey, "OnPress", s.Login, "SetUsername");
        s.WelcomeScreen = UI("WelcomeScreen", login, false);
        Text("Label", s.WelcomeScreen, "Welcome");
        s.WelcomeUsername = Text("Username", s.WelcomeScreen);
        s.WelcomeGrow = Add<IncreaseOnEnable>(s.WelcomeUsername.gameObject, "m_time", 0.5f, "m_tweenType", LeanTweenType.easeOutElastic);
        s.LogoutButton = Button("Logout", s.WelcomeScreen, s.Login, "Logout");
        // The strings are field names on LootLockerLogin, so renaming a field there means changing
        // the matching string here.
        global::Build.Set(s.Login, "splicersFoundScreen", s.SplicersFoundScreen, "usernameNotFoundScreen", s.UsernameNotFoundScreen,
            "welcomeScreen", s.WelcomeScreen, "usernameInput", s.UsernameInput, "welcomeUsername", s.WelcomeUsername);
        s.MetaMaskLogin.OnSplicersFound.AddPersistentListener(s.SplicersFoundScreen, "SetActive", true);
        // A successful login runs two listeners in order: first the user's leaderboard scores are
        // fetched, then MenuLeaderboards refreshes. Logout only hides the welcome screen.
        s.Login.OnSuccessfulLogin.AddPersistentListener(s.Leaderboards, "GetUserLeaderboardScores");
        s.Login.OnSuccessfulLogin.AddPersistentListener(s.MenuLeaderboards, "UpdateLeaderboards");
        s.Login.OnSuccessfulLogout.AddPersistentListener(s.WelcomeScreen, "SetActive", false);

        // News: slides in when the messages arrive.
        GameObject news = UI("News", canvas, true, new Vector3(0, 600, 0));
        // The panel is built at y 600, and Move takes it to y 200 over 0.4 s once messages arrive.
        s.NewsMove = Add<UIAnimMove>(news, "m_time", 0.4f, "m_endPosition", new Vector3(0, 200, 0));
        s.NewsLoading = UI("Loading", news);
        Add<LoadingAnimation>(s.NewsLoading);
        s.NewsLoadingDestroy = Add<OnDestroyEvent>(s.NewsLoading);
        s.Messages.OnMessagesReceived.AddPersistentListener(s.NewsMove, "Move");
        // The spinner hides on both success and failure, so a failed fetch does not leave it
        // showing. Only success slides the panel in.
        s.Messages.OnMessagesReceived.AddPersistentListener(s.NewsLoading, "SetActive", false);
        s.Messages.OnMessagesFailed.AddPersistentListener(s.NewsLoading, "SetActive", false);

        // Leaderboards: rows come from the entry prefab under each board.
        GameObject entry = global::Build.PrefabRoot("LeaderboardEntry");
        // The prefab root is given a RectTransform so that rows act as UI under the board
        // transforms. Its three texts become LeaderboardEntry's rank, name and score fields.
        entry.AddComponent<RectTransform>();
        Add<LeaderboardEntry>(entry, "m_rankText", Text("Rank", entry), "m_nameText", Text("Name", entry), "m_scoreText", Text("Score", entry));
        s.LeaderboardEntryPrefab = global::Build.Prefab(entry);
        // The panel starts hidden. The Leaderboards option shows it, and CloseKey hides it on
        // Escape.
        s.LeaderboardsPanel = UI("LeaderboardsPanel", canvas, false);
        s.RoundBoard = UI("RoundLeaderboard", s.LeaderboardsPanel).transform;
        s.SoulsBoard = UI("SoulsLeaderboard", s.LeaderboardsPanel).transform;
        s.RoundBest = Text("RoundBest", s.LeaderboardsPanel);
        s.RoundRank = Text("RoundRank", s.LeaderboardsPanel);
        s.SoulsBest = Text("SoulsBest", s.LeaderboardsPanel);
        s.SoulsRank = Text("SoulsRank", s.LeaderboardsPanel);
        s.BoardUserName = Text("UserName", s.LeaderboardsPanel);
        // Again the strings are MenuLeaderboards' own field names. The two boards and five texts
        // are what it fills when UpdateLeaderboards runs.
        global::Build.Set(s.MenuLeaderboards, "m_leaderboardEntryPrefab", s.LeaderboardEntryPrefab, "m_roundLeaderboard", s.RoundBoard,
            "m_soulsLeaderboard", s.SoulsBoard, "m_roundBestScore", s.RoundBest, "m_roundBestRank", s.RoundRank,
            "m_soulsCollected", s.SoulsBest, "m_soulsRank", s.SoulsRank, "m_userName", s.BoardUserName);
        s.LeaderboardsCloseKey = CloseKey(s.LeaderboardsPanel);
        // Clicks looks up the option's Button on each call. Both listeners land on the same
        // onClick, so a click first shows the panel and then refreshes its contents.
        Clicks(s.LeaderboardsOption).AddPersistentListener(s.LeaderboardsPanel, "SetActive", true);
        Clicks(s.LeaderboardsOption).AddPersistentListener(s.MenuLeaderboards, "UpdateLeaderboards");

        // Store: mint buttons, transaction step texts, minted counter, the abomination panel and its chest.
        GameObject store = s.StorePanel = UI("StorePanel", canvas, false);
        // The store starts inactive and at alpha 0. Its enable event calls StoreFade's Fade with 1
        // each time it opens.
        Add<CanvasGroup>(store).alpha = 0f;
        s.StoreFade = Add<UIAnimFade>(store, "m_scaleTime", 0.3f);
        s.StoreCloseKey = CloseKey(store);
        Clicks(s.StoreOption).AddPersistentListener(store, "SetActive", true);
        s.ProcessingText = Text("Processing", store, "Processing");
        s.CompleteText = Text("Complete", store, "Complete");
        // Both step texts start grey. ResetTextColours runs again on every enable of the store, so
        // each visit starts with neither step marked.
        s.ProcessingText.color = s.CompleteText.color = StepNotReached;
        global::Build.Set(s.Transactions, "m_metaMaskController", s.MetaMaskDemo, "m_processingText", s.ProcessingText, "m_completeText", s.CompleteText);
        // The text begins as "Minted 0" to match the prefix. Every mint button's click calls
        // Increase, which adds 1.
        s.MintedCount = Add<UIIncreaseNumber>(Text("Minted", store, "Minted 0").gameObject, "m_increaseBy", 1, "m_prefix", "Minted", "m_flashColor", Color.yellow);
        s.MintWeaponButton = Button("MintWeapon", store, s.Transactions, "MintWeapon");
        s.MintPetButton = Button("MintPet", store, s.Transactions, "MintPet");
        // Each mint button calls its own MetaMaskTransactions method. The abomination button also
        // receives Mint and Increase below, so one click runs three listeners: the transaction,
        // the panel's Mint, then the counter.
        s.MintAbominationButton = Button("MintAbomination", store, s.Transactions, "MintAbomination");
        s.MintWeaponHover = Add<ScaleOnHover>(s.MintWeaponButton.gameObject);
        Add<ScaleOnHover>(s.MintPetButton.gameObject);
        Add<ScaleOnHover>(s.MintAbominationButton.gameObject);

        GameObject panel = UI("AbominationPanel", store);
        s.AbominationPanel = (RectTransform)panel.transform;
        s.AbominationPanel.sizeDelta = new Vector2(0, 300);
        s.AbominationTitle = UI("Title", panel, false);
        Text("Label", s.AbominationTitle, "Abomination");
        GameObject chest = UI("Chest", panel, false);
        s.NFTPopup = UI("NFTPopup", chest);
        // The popup starts at scale zero. UIAnimScaleUp brings it to 1 over 0.3 s, and only when
        // the chest's OnComplete calls Scale.
        s.NFTPopup.transform.localScale = Vector3.zero;
        s.PopupScale = Add<UIAnimScaleUp>(s.NFTPopup, "m_scaleTo", 1f, "m_scaleTime", 0.3f);
        s.Chest = Add<StoreChestOpenAnim>(chest, "m_NFTPopup", s.NFTPopup);
        s.Chest.OnComplete.AddPersistentListener(s.PopupScale, "Scale", true);
        s.MintAbomination = Add<MintAbomination>(panel, "m_panel", s.AbominationPanel, "m_tweenType", LeanTweenType.easeOutExpo,
            "m_time", 0.5f, "m_title", s.AbominationTitle);
        // This forms a chain: Mint on the panel, then its m_onComplete shows the chest, then the
        // chest's OnComplete scales the popup in.
        On(s.MintAbomination, "m_onComplete", chest, "SetActive", true);
        s.MintAbominationButton.onClick.AddPersistentListener(s.MintAbomination, "Mint");
        foreach (Button b in new[] { s.MintWeaponButton, s.MintPetButton, s.MintAbominationButton })
            b.onClick.AddPersistentListener(s.MintedCount, "Increase");

        s.StoreEvents = Add<EnableDisableEvents>(store);
        s.StoreEvents.OnEnableEvent.AddPersistentListener(s.Transactions, "ResetTextColours");
        s.StoreEvents.OnEnableEvent.AddPersistentListener(s.StoreFade, "Fade", 1f);
        // Closing the store hides the chest, resets it and hides the title, so the next opening
        // starts without the last opened chest.
        s.StoreEvents.OnDisableEvent.AddPersistentListener(chest, "SetActive", false);
        s.StoreEvents.OnDisableEvent.AddPersistentListener(s.Chest, "Reset");
        s.StoreEvents.OnDisableEvent.AddPersistentListener(s.AbominationTitle, "SetActive", false);

        root.SetActive(true);
        return s;
    }

    static GameObject Obj(string _name, GameObject _parent, Vector3 _position = default) => global::Build.Object(_name, _parent, _position);

    /// <summary>
    /// The trailing arguments alternate a field name and its value, as every call in Build shows.
    /// </summary>
    static T Add<T>(GameObject _go, params object[] _fields) where T : Component => global::Build.Add<T>(_go, _fields);

    /// <summary>
    /// Every UI element is a plain object with a RectTransform added. Passing false for _active
    /// builds it hidden, which is how the screens and panels start.
    /// </summary>
    static GameObject UI(string _name, GameObject _parent, bool _active = true, Vector3 _position = default)
    {
        GameObject go = Obj(_name, _parent, _position);
        go.AddComponent<RectTransform>();
        go.SetActive(_active);
        return go;
    }

    static TextMeshProUGUI Text(string _name, GameObject _parent, string _text = "")
    {
        TextMeshProUGUI text = UI(_name, _parent).AddComponent<TextMeshProUGUI>();
        text.text = _text;
        return text;
    }

    /// <summary>
    /// A null target leaves the button without a click listener. Option relies on this for menu
    /// buttons that get their actions later, or none at all. The label shows _name.
    /// </summary>
    static Button Button(string _name, GameObject _parent, Object _target, string _method)
    {
        Button button = UI(_name, _parent).AddComponent<Button>();
        Text("Label", button.gameObject, _name);
        if (_target != null) button.onClick.AddPersistentListener(_target, _method);
        return button;
    }

    /// <summary>
    /// GetComponent gives null when there is no Button, so this is only used on options that Option
    /// built on a Button.
    /// </summary>
    static UnityEvent Clicks(Component _c) => _c.GetComponent<Button>().onClick;

    // An inspector listener on a serialized (possibly private) event field.
    static void On(Object _owner, string _event, Object _target, string _method, object _arg = null)
    {
        // Host.Get fetches the event by field name from _owner. _arg, null by default, is passed
        // on to the listener, as true or false for SetActive.
        Host.Get<UnityEventBase>(_owner, _event).AddPersistentListener(_target, _method, _arg);
    }

    static MenuOption Option(string _name, GameObject _menu, out MainMenuSelectionMarker _marker)
    {
        // The button gets no click listener here. The hidden Marker child is shown on focus and
        // hidden on unfocus, and it is returned through _marker.
        Button button = Button(_name, _menu, null, null);
        MenuOption option = Add<MenuOption>(button.gameObject, "m_tweenType", LeanTweenType.easeOutExpo);
        GameObject marker = UI("Marker", button.gameObject, false);
        _marker = Add<MainMenuSelectionMarker>(marker, "m_scaleTime", 0.5f, "m_scale", 1.2f, "m_easeType", LeanTweenType.easeOutQuad);
        On(option, "OnFocus", marker, "SetActive", true);
        On(option, "OnUnfocus", marker, "SetActive", false);
        return option;
    }

    static KeyPressEvent CloseKey(GameObject _panel)
    {
        // Escape hides the panel through a KeyPressEvent placed on that panel; this is used for
        // both the leaderboards and store panels.
        KeyPressEvent key = Add<KeyPressEvent>(_panel, "m_key", KeyCode.Escape);
        On(key, "OnPress", _panel, "SetActive", false);
        return key;
    }
}
