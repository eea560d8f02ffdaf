/*
 * Covers voucher codes, redeemed either through the options screen's voucher box or directly
 * through MonsterVoucherBox.ProcessCodeAndApply. Codes come from IBBridgeCode.Encode. An accepted
 * code adds gems, shows the accepted message and is stored in the profile's m_UsedVoucherCodes. A
 * reused or altered code shows the refusal message and pays nothing. The box shows its accept
 * button only for a digits-dash-digits value, and it closes when the player signs out.
 */
using Facebook;
using Server;
using UnityEngine;
using Xunit;

public class VoucherTests : ShopTest
{

    /// <summary>
    /// The box held by the menu's MenuOptions, and the shared message box whose label the tests
    /// read.
    /// </summary>
    static MonsterVoucherBox Box { get { return Menu.GetComponent<MenuOptions>().m_VoucherBox; } }
    static MonsterSimpleMessageBox Message { get { return Singleton<GameManager>.Instance.simpleMessageBox; } }

    public VoucherTests()
    {
        // xUnit builds a new instance for each test, so this runs before each test's Boot.
        UseServer(false);
    }

    /// <summary>A player signed in with Facebook on the start screen (the first sign-in pays 10 gems)
    /// opens the options screen.</summary>
    void BootSignedIn()
    {
        Boot();
        SocialGraph.AddUser("1001", "Ann Lee");
        SignIn("1001");
        Assert.True(Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.IsLoggedIn());
        Click("Game/UI/Menu/Start/Options");
    }

    /// <summary>On the options screen the voucher button opens the box; a code is typed and accepted.</summary>
    static void Redeem(string code)
    {
        Click("Game/UI/Menu/Options/Right/Voucher");
        Assert.True(Box.gameObject.activeSelf);
        // The value is set directly. The accept button follows its shape, as the shape test shows.
        Box.m_InputBox.value = code;
        Click(Box.m_ButtonAccept);
    }

    [Fact]
    public void AValidCodePaysOnceAndWrongOrReusedCodesAreRefused()
    {
        BootSignedIn();
        string code = IBBridgeCode.Encode(1, 1234);
        // Replaces the character at index 10 with the next one, wrapping 9 to 0, so the code
        // differs from the valid one in one place.
        Redeem(code.Substring(0, 10) + (code[10] == '9' ? '0' : (char)(code[10] + 1)));
        Assert.Equal("This code is not valid or has already been used.", Message.labelText.text);
        Assert.Equal(10, Profile.economy.PremiumCash);
        // Dismissing the message before the next redeem keeps its label from carrying over.
        Click(Message.transform.Find("OK"));

        Redeem(code);
        Assert.Equal("Code accepted! Your reward has been added.", Message.labelText.text);
        // The 10 gems from sign-in plus the code's 50 make 60.
        Assert.Equal(60, Profile.economy.PremiumCash);
        Assert.False(Box.gameObject.activeSelf);
        // Read back through PlayerProfilerManager.Load rather than Profile.
        Assert.Contains(code, OBRIFEN.PlayerProfilerManager.Load("default").economy.m_UsedVoucherCodes);
        Click(Message.transform.Find("OK"));

        Redeem(code);
        Assert.Equal("This code is not valid or has already been used.", Message.labelText.text);
        Assert.Equal(60, Profile.economy.PremiumCash);
    }

    [Fact]
    public void TheBoxTakesOnlyTheCodesShapeAndClosesOnSignOut()
    {
        BootSignedIn();
        Click("Game/UI/Menu/Options/Right/Voucher");
        Assert.Equal("00000-00000", Box.m_InputBox.value);
        // These fail in order on a four-digit first group, a four-digit second group, a letter,
        // and an underscore in place of the dash.
        foreach (string bad in new[] { "1234-567890", "12345-6789", "12a45-67890", "12345_67890" })
        {
            Box.m_InputBox.value = bad;
            Assert.False(Box.m_ButtonAccept.gameObject.activeSelf);
        }
        Box.m_InputBox.value = "12345-67890";
        Assert.True(Box.m_ButtonAccept.gameObject.activeSelf);

        // Signing out (the options' account button, accepted) closes the box.
        SignOut();
        Assert.False(Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.IsLoggedIn());
        Assert.False(Box.gameObject.activeSelf);
    }

    [Fact]
    public void OnlyPromotionOnePaysAndServerCodesFailSilently()
    {
        Boot();
        // Clearing the label lets the next assert show that the promotion 2 code produced no
        // message.
        Message.labelText.text = string.Empty;
        MonsterVoucherBox.ProcessCodeAndApply(IBBridgeCode.Encode(2, 1234), true);
        Assert.Equal(string.Empty, Message.labelText.text);
        MonsterVoucherBox.ProcessCodeAndApply(IBBridgeCode.Encode(1, 77), true);
        Assert.Equal("Code accepted! Your reward has been added.", Message.labelText.text);
        // With no sign-in bonus here, the promotion 1 code alone gives 50.
        Assert.Equal(50, Profile.economy.PremiumCash);
        Assert.DoesNotContain(IBBridgeCode.Encode(2, 1234), Profile.economy.m_UsedVoucherCodes);
    }
}
