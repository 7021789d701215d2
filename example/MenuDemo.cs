// Plays the main menu as a player would (the host's part): wallet, refused login, news, leaderboards, mints, URL, logout.
using System;
using LootLocker.Requests;
using MetaMask.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class MenuDemo
{
    // The account the host approves in the wallet. It owns no splicer: nothing here mints or grants one.
    const string Account = "0x7e57000000000000000000000000000000000001";

    /// <summary>
    /// Holds the scene that Run builds, so the static helpers Steps and Click can reach it without
    /// a parameter; both read it, so they only work once Run has assigned it.
    /// </summary>
    static MenuScene s_Menu;

    public static void Run()
    {
        Console.WriteLine("== Main menu ==");
        // The one scene is stored in both the local and the field, so the code in Run and the
        // helpers all act on the same objects.
        MenuScene m = s_Menu = MenuScene.Build();
        // Both messages are queued on the server before any frame runs, so the listener below is
        // subscribed before the scene first steps and can report them.
        LootLockerServer.AddMessage("Season 2", "New bosses in the survival arena.");
        LootLockerServer.AddMessage("Maintenance", "Servers restart on Monday.");
        // A UnityEvent only reaches listeners added before it is invoked, so this subscription has
        // to come before the first Host.StepSeconds.
        m.Messages.OnMessagesReceived.AddListener(_messages =>
        {
            foreach (LootLockerGMMessage message in _messages) Say("news: " + message.title + " - " + message.body);
        });
        // Half a second of frames lets the menu's start-up run before its version text, selection,
        // marker, news position and session state are read.
        Host.StepSeconds(0.5f);
        Say("version '" + m.Version.GetComponent<TMPro.TextMeshProUGUI>().text + "', selected " + Selected() + " (marker " + m.PlayMarker.gameObject.activeSelf + "), news y "
            + m.NewsMove.transform.localPosition.y + ", session open " + LootLockerSDKManager.CheckInitialized());

        // The host account is set before Connect, so the connection reports this address as the
        // wallet's selected address.
        MetaMaskUnity.Instance.Wallet.HostAccount = Account;
        MetaMaskUnity.Instance.Connect();
        // One frame after connecting, so work started by the connection gets a frame to run before
        // the splicer count and the three screens are read.
        Host.Step();
        Say("wallet " + MetaMaskUnity.Instance.Wallet.SelectedAddress + ": splicers " + m.MetaMaskLogin.GetSplicerIDs().Count
            + ", screens found/name/welcome " + m.SplicersFoundScreen.activeSelf + "/" + m.UsernameNotFoundScreen.activeSelf + "/"
            + m.WelcomeScreen.activeSelf + ", session " + LootLockerSDKManager.CheckInitialized() + " -> login refused");

        // Click focuses the option, invokes its button and steps one frame, so both boards have
        // had that frame before their rows and bests are read.
        Click(m.LeaderboardsOption);
        Say("leaderboards: round rows " + m.RoundBoard.childCount + ", souls rows " + m.SoulsBoard.childCount + ", bests "
            + m.RoundBest.text + " (" + m.RoundRank.text + ") / " + m.SoulsBest.text + " (" + m.SoulsRank.text + ")");
        Host.TapKey(KeyCode.Escape);
        // Prints the negation of activeSelf, so "true" means the panel closed.
        Say("leaderboards closed with Escape: " + !m.LeaderboardsPanel.activeSelf);

        Click(m.StoreOption);
        Host.StepSeconds(0.5f);
        Say("store open, alpha " + m.StorePanel.GetComponent<CanvasGroup>().alpha.ToString("0.00") + ", steps " + Steps());
        m.MintWeaponHover.OnPointerEnter(new PointerEventData(m.EventSystem));
        Host.StepSeconds(0.3f);
        Say("hover mint weapon: scale " + m.MintWeaponButton.transform.localScale.x.ToString("0.00"));
        // The text colours are reset before each mint, so each printed step report reflects only
        // the click just made and not an earlier mint.
        foreach (Button mint in new[] { m.MintWeaponButton, m.MintPetButton, m.MintAbominationButton })
        {
            m.Transactions.ResetTextColours();
            mint.onClick.Invoke();
            Say(mint.name + ": steps " + Steps() + ", '" + m.MintedCount.GetComponent<TMPro.TextMeshProUGUI>().text + "'");
        }
        // The panel is read after 1.5 seconds and again after 3 more, so the second read comes 4.5
        // seconds after the last mint.
        Host.StepSeconds(1.5f);
        Say("abomination panel width " + m.AbominationPanel.sizeDelta.x + ", chest opening " + m.Chest.gameObject.activeSelf
            + ", title " + m.AbominationTitle.activeSelf);
        Host.StepSeconds(3f);
        Say("chest popup scale " + m.NFTPopup.transform.localScale.x.ToString("0.00") + ", title shown " + m.AbominationTitle.activeSelf);
        Host.TapKey(KeyCode.Escape);
        Say("store closed: " + !m.StorePanel.activeSelf + ", chest reset: popup scale " + m.NFTPopup.transform.localScale.x);

        // Only the pointer-enter handlers run here, with no click and no frame step, so the
        // printed selection and tooltip come from the hover alone.
        m.WebsiteOption.OnPointerEnter(new PointerEventData(m.EventSystem));
        m.WebsiteHover.OnPointerEnter(new PointerEventData(m.EventSystem));
        Say("website focused: selected " + Selected() + ", tooltip " + m.WebsiteTooltip.activeSelf);
        m.WebsiteOption.GetComponent<Button>().onClick.Invoke();

        m.LogoutButton.onClick.Invoke();
        // SelectedAddress is null after logout, and the ?? then prints "disconnected" instead.
        Say("logout: wallet " + (MetaMaskUnity.Instance.Wallet.SelectedAddress ?? "disconnected"));
        // A last frame runs so that anything thrown in the frame after logout is included in the
        // exception count.
        Host.Step();
        Say("script exceptions: " + Host.Exceptions.Count);
        foreach (Exception e in Host.Exceptions) Say("  " + e.GetType().Name + ": " + e.Message);
    }

    static void Say(string _line) { Console.WriteLine("[menu] " + _line); }

    /// <summary>
    /// The ?. gives "none" when no object is selected; EventSystem.current itself is not
    /// null-checked.
    /// </summary>
    static string Selected() => EventSystem.current.currentSelectedGameObject?.name ?? "none";

    static string Steps()
    {
        // A text counts as reached only when its colour equals StepReached; any other colour, the
        // reset one included, reads as not reached.
        Func<Color, string> state = _c => _c == MenuScene.StepReached ? "reached" : "not reached";
        return "processing " + state(s_Menu.ProcessingText.color) + ", complete " + state(s_Menu.CompleteText.color);
    }

    // A mouse click: the pointer enters the option (focus), then the button's click.
    static void Click(MenuOption _option)
    {
        _option.OnPointerEnter(new PointerEventData(s_Menu.EventSystem));
        _option.GetComponent<Button>().onClick.Invoke();
        Host.Step();
    }
}
