// Achievements - unlocks reach Google Play while the player is signed in there and are
// dropped when not; the list opens from My Profile.
using System.Linq;
using Facebook;
using Xunit;

public class AchievementTests : OnlineTest
{
    const string ListButton = "send Game/UI/Menu/MyProfile/Achievements/Button OnClick";

    void SignInWithFacebook()
    {
        SocialGraph.AddUser("100", "Ann Example");
        settings.facebookUser = "100";
        settings.verbose = true;
        Start();
        Run("send Game/UI/Menu/Start/SignInFacebook OnClick");
        Wait(2f);
        Run("send Game/UI/Menu/StatusBar/XpBar OnClick");
    }

    [Fact]
    public void UnlocksReachGooglePlayWhenSignedInAndTheListOpens()
    {
        settings.googlePlaySignedIn = true;
        SignInWithFacebook();
        Assert.Equal(new[] { "ach_0019" }, SA_Singleton<GooglePlayManager>.instance.unlockedAchievements.ToArray());
        Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_NoSuchThing");
        Assert.Single(SA_Singleton<GooglePlayManager>.instance.unlockedAchievements);

        Run(ListButton);
        Wait(0.5f);
        Assert.Contains("[GooglePlay] Achievements shown: 1 unlocked", output.ToString());
        Assert.False(Singleton<GameManager>.Instance.simpleBusyScreen.gameObject.activeSelf);
    }

    [Fact]
    public void UnlocksAreDroppedWhenNotSignedIn()
    {
        SignInWithFacebook();
        Assert.True(Cookie.IsFBLinked());
        Assert.Empty(SA_Singleton<GooglePlayManager>.instance.unlockedAchievements);
        Run(ListButton);
        Wait(0.5f);
        Assert.DoesNotContain("Achievements shown", output.ToString());

        // Signed in to Google Play later: the list opens, without the unlock that was dropped.
        GooglePlayConnection.playerSignedIn = true;
        Run(ListButton);
        Wait(0.5f);
        Assert.Contains("[GooglePlay] Achievements shown: 0 unlocked", output.ToString());
    }
}
