// Menu navigation: switching screens, the back button and Android's back key, popups that
// blur the menu camera (counted by GameManager), the status bar's buttons.
using UnityEngine;
using Xunit;
using State = MenuMainScript.MenuState;

/// <summary>
/// Each test boots the game, drives the menu through Run commands ("send ... OnClick", "key
/// Escape", "wait") and then reads the result back through Menu, Blurred and Shown.
/// </summary>
public class MenuTests : GameTest
{
    static MenuMainScript Menu { get { return Singleton<MenuMainScript>.Instance; } }
    /// <summary>
    /// Reads whether the Blur component on GameManager's menu camera is enabled; the popup tests
    /// expect it on while any blurring popup is open and off once the last one closes.
    /// </summary>
    static bool Blurred { get { return Singleton<GameManager>.Instance.menuCamera.GetComponent<Blur>().enabled; } }
    /// <summary>
    /// GameObject.Find returns only active objects, so false means the object is either missing or
    /// inactive.
    /// </summary>
    static bool Shown(string path) { return GameObject.Find(path) != null; }

    /// <summary>Stands in for a screen that asks for a purchase (the sender the popup reports to).</summary>
    public class Buyer : MonoBehaviour
    {
        /// <summary>
        /// The purchase popup calls PurchaseConfirmed or PurchaseCanceled on the sender it was
        /// given; these counts let a test tell which one ran and how often.
        /// </summary>
        public int confirmed, canceled;
        public void PurchaseConfirmed() { confirmed++; }
        public void PurchaseCanceled() { canceled++; }
    }

    /// <summary>Starts the game and closes the message the start shows without a server.</summary>
    void BootMenu()
    {
        Boot();
        // Booting without a server can leave a message box open; clicking OK closes it so that no
        // popup holds the blur or blocks back when the test begins.
        if (Shown("Game/UI/MessageBox")) Run("send Game/UI/MessageBox/OK OnClick");
        Assert.False(Blurred);
    }

    void BootOutOfTutorial()
    {
        BootMenu();
        // Set after the boot, once Profile is available; the tests that call this expect the menu
        // to behave as it does with tutorial mode off.
        Profile.tutorialProgression.tutorialModeActive = false;
    }

    [Fact]
    public void PlayerGoesToTheGarageAndBack()
    {
        BootOutOfTutorial();
        // On the start screen, neither the back button nor the AddCash button is expected.
        Assert.False(Shown("Game/UI/Menu/BackButton"));
        Assert.False(Shown("Game/UI/Menu/StatusBar/AddCash"));

        Run("send Game/UI/Menu/Start/Play OnClick");
        Assert.Equal(State.MonsterSelected, Menu.menuState);
        // The short wait lets the new screen's buttons come up before their visibility is checked.
        Run("wait 0.1");
        Assert.True(Shown("Game/UI/Menu/BackButton"));
        Assert.True(Shown("Game/UI/Menu/StatusBar/AddCash"));
        Assert.False(Shown("Game/UI/Menu/Start"));

        Run("send Game/UI/Menu/BackButton OnClick");
        Assert.Equal(State.Start, Menu.menuState);
        Assert.True(Shown("Game/UI/Menu/Start"));
        Assert.True(Shown("Game/UI/Menu/StatusBar"));

        // Play and Escape run in one command list; on the default test platform the key acts as
        // back and returns to Start.
        Run("send Game/UI/Menu/Start/Play OnClick", "key Escape");
        Assert.Equal(State.Start, Menu.menuState);
    }

    [Fact]
    public void BackTakesTheRememberedScreenOnceThenTheScreensOwn()
    {
        BootOutOfTutorial();
        // With true as the second argument, the first back goes to the remembered screen (Start);
        // after a plain switch, back goes to the shop's own target, MonsterSelected.
        Menu.SwitchState(State.Shop, true);
        Run("key Escape");
        Assert.Equal(State.Start, Menu.menuState);

        Menu.SwitchState(State.Shop);
        Run("key Escape");
        Assert.Equal(State.MonsterSelected, Menu.menuState);

        // Back does nothing while it is turned off (the tutorials), and on other platforms than
        // Android the key is not read and the button hides where there is no way back.
        Menu.backFunctionalityEnabled = false;
        // With back turned off, the key does nothing, and after the wait the button is hidden.
        Run("key Escape", "wait 0.1");
        Assert.Equal(State.MonsterSelected, Menu.menuState);
        Assert.False(Shown("Game/UI/Menu/BackButton"));
        Menu.backFunctionalityEnabled = true;
        // On iPhone the Escape key is ignored, yet the button stays while the garage has a way
        // back; InGame has none, so the button hides there.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Run("key Escape");
        Assert.Equal(State.MonsterSelected, Menu.menuState);
        Assert.True(Shown("Game/UI/Menu/BackButton"));
        Menu.SwitchState(State.InGame);
        Run("wait 0.1");
        Assert.False(Shown("Game/UI/Menu/BackButton"));
    }

    [Fact]
    public void PopupsBlurTheMenuAndHoldBackWhileOpen()
    {
        BootOutOfTutorial();
        Run("send Game/UI/Menu/Start/Play OnClick");
        Assert.False(Blurred);

        // A price of 500 with true shows the gem icon rather than gold, blurs the menu and sets
        // m_PopupWindowEnabled.
        Menu.DisplayNotEnoughCashMessage(500, true);
        Assert.Equal("500", GameObject.Find("Game/UI/Menu/Popups/OutOfMoney/Price").GetComponent<UILabel>().text);
        Assert.True(Shown("Game/UI/Menu/Popups/OutOfMoney/Price/Gem"));
        Assert.False(Shown("Game/UI/Menu/Popups/OutOfMoney/Price/Gold"));
        Assert.True(Blurred);
        Assert.True(Menu.m_PopupWindowEnabled);
        // A second blurring popup raises GameManager's blur count to 2, one for each open popup.
        GameManager.ShowMessageBox("Hello", false);
        Assert.Equal(2, Singleton<GameManager>.Instance.m_BlurRefCount);

        // While popups are open, Escape leaves the menu state unchanged.
        Run("key Escape");
        Assert.Equal(State.MonsterSelected, Menu.menuState);

        // Closing the message box drops the count to 1, so the blur stays until OutOfMoney is
        // cancelled and the count reaches 0.
        Run("send Game/UI/MessageBox/OK OnClick");
        Assert.True(Blurred);
        Run("send Game/UI/Menu/Popups/OutOfMoney/Cancel OnClick");
        Assert.False(Shown("Game/UI/Menu/Popups/OutOfMoney"));
        Assert.False(Blurred);
        Assert.False(Menu.m_PopupWindowEnabled);
        Assert.Equal(0, Singleton<GameManager>.Instance.m_BlurRefCount);

        // With every popup closed, back works again and returns to Start.
        Run("key Escape");
        Assert.Equal(State.Start, Menu.menuState);
    }

    [Fact]
    public void ThePurchaseConfirmationReportsToItsSender()
    {
        BootMenu();
        Buyer buyer = new GameObject("Buyer").AddComponent<Buyer>();

        // A price of 1500 with false shows the gold icon; Accept is expected to call
        // PurchaseConfirmed once, close the popup and lift the blur.
        Menu.DisplayPurchaseConfirmation(buyer, 1500, false, "Bike");
        Assert.Equal("1500", GameObject.Find("Game/UI/Menu/Popups/PurchaseConfirmation/Price").GetComponent<UILabel>().text);
        Assert.True(Shown("Game/UI/Menu/Popups/PurchaseConfirmation/Price/Gold"));
        Assert.False(Shown("Game/UI/Menu/Popups/PurchaseConfirmation/Price/Gem"));
        Assert.True(Blurred);
        Run("send Game/UI/Menu/Popups/PurchaseConfirmation/Accept OnClick");
        Assert.Equal(1, buyer.confirmed);
        Assert.False(Shown("Game/UI/Menu/Popups/PurchaseConfirmation"));
        Assert.False(Blurred);

        // A price of 0 shows "FREE"; Cancel calls only PurchaseCanceled, so confirmed stays at 1.
        Menu.DisplayPurchaseConfirmation(buyer, 0, true);
        Assert.Equal("FREE", GameObject.Find("Game/UI/Menu/Popups/PurchaseConfirmation/Price").GetComponent<UILabel>().text);
        Run("send Game/UI/Menu/Popups/PurchaseConfirmation/Cancel OnClick");
        Assert.Equal(1, buyer.confirmed);
        Assert.Equal(1, buyer.canceled);
    }

    [Fact]
    public void TheGenericConfirmationRunsOnlyTheLastActionAndOnlyOnYes()
    {
        BootMenu();
        int first = 0, second = 0;
        MonsterMenuGenericConfirmationMessage.Activate(() => first++, "Quit the race?");
        Assert.Equal("Quit the race?", GameObject.Find("Game/UI/Menu/Popups/Confirmation/Label").GetComponent<UILabel>().text);
        // No closes the popup without running the action; first is checked later, after the second
        // round.
        Run("send Game/UI/Menu/Popups/Confirmation/No OnClick");
        Assert.False(Shown("Game/UI/Menu/Popups/Confirmation"));

        MonsterMenuGenericConfirmationMessage.Activate(() => first++, "Quit the race?");
        // A second Activate while the popup is open replaces the action, so Yes runs only the last
        // one: first stays 0 and second becomes 1.
        MonsterMenuGenericConfirmationMessage.Activate(() => second++, "Retry the race?");
        Run("send Game/UI/Menu/Popups/Confirmation/Yes OnClick");
        Assert.Equal(0, first);
        Assert.Equal(1, second);
        Assert.False(Blurred);
    }

    [Fact]
    public void TheStatusBarButtonsToggleTheirScreens()
    {
        BootOutOfTutorial();
        Assert.False(Shown("Game/UI/Menu/StatusBar/MyBikes"));
        Profile.vehicleDatabase.UnlockVehicle("Bike01");
        Profile.vehicleDatabase.EquipVehicle("Bike01");
        // Bike01 is owned and equipped before Play; each status bar button is then expected to
        // open its screen on the first click and return to MonsterSelected on the second.
        Run("send Game/UI/Menu/Start/Play OnClick", "wait 0.1");

        Run("send Game/UI/Menu/StatusBar/MyBikes OnClick");
        Assert.Equal(State.MyBike, Menu.menuState);
        Run("send Game/UI/Menu/StatusBar/MyBikes OnClick");
        Assert.Equal(State.MonsterSelected, Menu.menuState);

        Run("send Game/UI/Menu/StatusBar/XpBar OnClick");
        Assert.Equal(State.MyProfile, Menu.menuState);
        Run("send Game/UI/Menu/StatusBar/XpBar OnClick");
        Assert.Equal(State.MonsterSelected, Menu.menuState);
        Assert.True(Shown("Game/UI/Menu/StatusBar"));
    }

    [Fact]
    public void TheLoadingScreenShowsAtOnceWithAHintAndFadesOut()
    {
        BootMenu();
        Menu.ActivateLoadingScreen();
        UIWidget screen = GameObject.Find("Game/UI/Menu/Loading/Screen").GetComponent<UIWidget>();
        // The screen is expected to be fully opaque at once, with no fade in.
        Assert.Equal(1f, screen.alpha);
        // The boot's loading screen was the first: from the second on a hint shows.
        Assert.StartsWith("Hints/loc_hint_", GameObject.Find("Game/UI/Menu/Loading/Screen/Hint/Text").GetComponent<I2.Loc.Localize>().Term);

        // The first Deactivate starts the fade, so 0.25 s later the screen is still active at a
        // middle alpha; after a second call and 0.3 s more, it is inactive.
        Menu.DeactivateLoadingScreen();
        Run("wait 0.25");
        Assert.True(screen.gameObject.activeSelf);
        Assert.InRange(screen.alpha, 0.1f, 0.9f);
        Menu.DeactivateLoadingScreen();
        Run("wait 0.3");
        Assert.False(screen.gameObject.activeSelf);
    }
}
