using Facebook;
using Server;
using UnityEngine;
using Xunit;

public class LikeUsTests : ShopTest
{
    const string Ann = "1001", Page = "YOUR_FACEBOOK_PAGE_ID";

    static LikeUsOnFacebook LikeUs { get { return Find("Game/UI/Menu/Options/LikeUsOnFacebook").GetComponent<LikeUsOnFacebook>(); } }

    public LikeUsTests()
    {
        UseServer(false);
    }

    /// <summary>Ann signs in with Facebook on the start screen (her first sign-in pays 10 gems) and
    /// opens the options screen, where the like button is.</summary>
    void SignIn()
    {
        Boot();
        SocialGraph.AddUser(Ann, "Ann Lee");
        SignIn(Ann);
        Assert.True(Singleton<TELRONEXManager>.Instance.IsValid(TELRONEXManager.ValidationAttributes.FacebookAccount));
        Click("Game/UI/Menu/Start/Options");
        Engine.RunSeconds(0.5f);
    }

    [Fact]
    public void LikingThePagePaysTenGemsOnce()
    {
        SignIn();
        Assert.True(LikeUs.m_LikeUsButton.activeSelf);
        Assert.Equal(10, Profile.economy.PremiumCash);
        Click(LikeUs.m_LikeUsButton.transform);
        Engine.RunSeconds(1f);
        Assert.Contains("https://www.facebook.com/" + Page, Application.openedURLs);

        // The page liked: the next check (every five seconds) pays.
        SocialGraph.AddLike(Ann, Page);
        Engine.RunSeconds(5.5f);
        Assert.Equal(20, Profile.economy.PremiumCash);
        Assert.False(LikeUs.m_LikeUsButton.activeSelf);
        lock (server.SyncRoot) Assert.Contains(server.Players.Values, p => p.Storage.ContainsKey("FBLiked5"));

        // The game started again: the server holds the like, so nothing more is paid.
        Singleton<MonsterProfileManager>.Instance.SaveProfile();
        Engine.RunSeconds(2f);
        Start();
        Click("Game/UI/Menu/Start/Options");
        Engine.RunSeconds(1f);
        Assert.False(LikeUs.m_LikeUsButton.activeSelf);
        Assert.Equal(20, Profile.economy.PremiumCash);
    }

    [Fact]
    public void WithoutALinkedFacebookAccountNothingIsCheckedOrPaid()
    {
        Boot();
        SocialGraph.AddUser(Ann, "Ann Lee");
        SocialGraph.AddLike(Ann, Page);
        Click("Game/UI/Menu/Start/Options");
        Engine.RunSeconds(5.5f);
        Assert.False(LikeUs.m_LikeUsButton.activeSelf);
        Assert.Equal(0, Profile.economy.PremiumCash);
        lock (server.SyncRoot) Assert.DoesNotContain(server.RequestLog, l => l.Contains("FBLiked5"));
    }
}
