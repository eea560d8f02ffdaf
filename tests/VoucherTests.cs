using UnityEngine;
using Xunit;

public class VoucherTests : ShopTest
{
    static MonsterVoucherBox Box { get { return Menu.GetComponent<MenuOptions>().m_VoucherBox; } }
    static MonsterSimpleMessageBox Message { get { return Singleton<GameManager>.Instance.simpleMessageBox; } }

    /// <summary>A signed-in player (the account jobs sign in through the server) on the options
    /// screen opens the voucher box and types a code.</summary>
    void BootSignedIn()
    {
        Boot();
        Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_PlayerID = "player1";
    }

    static void Redeem(string code)
    {
        Menu.GetComponent<MenuOptions>().OnVoucherPress();
        Engine.RunFrames(1);
        Assert.True(Box.gameObject.activeSelf);
        Box.m_InputBox.value = code;
        Click(Box.m_ButtonAccept);
    }

    [Fact]
    public void AValidCodePaysOnceAndWrongOrReusedCodesAreRefused()
    {
        BootSignedIn();
        string code = IBBridgeCode.Encode(1, 1234);
        Redeem(code.Substring(0, 10) + (code[10] == '9' ? '0' : (char)(code[10] + 1)));
        Assert.Equal("This code is not valid or has already been used.", Message.labelText.text);
        Assert.Equal(0, Profile.economy.PremiumCash);
        Click(Message.transform.Find("OK"));

        Redeem(code);
        Assert.Equal("Code accepted! Your reward has been added.", Message.labelText.text);
        Assert.Equal(50, Profile.economy.PremiumCash);
        Assert.False(Box.gameObject.activeSelf);
        Assert.Contains(code, OBRIFEN.PlayerProfilerManager.Load("default").economy.m_UsedVoucherCodes);
        Click(Message.transform.Find("OK"));

        Redeem(code);
        Assert.Equal("This code is not valid or has already been used.", Message.labelText.text);
        Assert.Equal(50, Profile.economy.PremiumCash);
    }

    [Fact]
    public void TheBoxTakesOnlyTheCodesShapeAndClosesOnSignOut()
    {
        BootSignedIn();
        Menu.GetComponent<MenuOptions>().OnVoucherPress();
        Engine.RunFrames(1);
        Assert.Equal("00000-00000", Box.m_InputBox.value);
        foreach (string bad in new[] { "1234-567890", "12345-6789", "12a45-67890", "12345_67890" })
        {
            Box.m_InputBox.value = bad;
            Assert.False(Box.m_ButtonAccept.gameObject.activeSelf);
        }
        Box.m_InputBox.value = "12345-67890";
        Assert.True(Box.m_ButtonAccept.gameObject.activeSelf);

        // Signing out closes the box.
        Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_PlayerID = string.Empty;
        Assert.False(Box.gameObject.activeSelf);
    }

    [Fact]
    public void OnlyPromotionOnePaysAndServerCodesFailSilently()
    {
        BootSignedIn();
        Message.labelText.text = string.Empty;
        MonsterVoucherBox.ProcessCodeAndApply(IBBridgeCode.Encode(2, 1234), true);
        Assert.Equal(string.Empty, Message.labelText.text);
        MonsterVoucherBox.ProcessCodeAndApply(IBBridgeCode.Encode(1, 77), true);
        Assert.Equal("Code accepted! Your reward has been added.", Message.labelText.text);
        Assert.Equal(50, Profile.economy.PremiumCash);
        Assert.DoesNotContain(IBBridgeCode.Encode(2, 1234), Profile.economy.m_UsedVoucherCodes);
    }
}
