// Facebook: sign-in and linking, friends and their pictures, the inbox (fuel requests and
// gifts, challenges, results), friend challenges with ghosts, the friend leaderboard and sharing,
// run through the scene's buttons against the social graph stand-in and the game server stand-in.
using System.IO;
using System.Linq;
using Boomlagoon.JSON;
using Facebook;
using Server;
using UnityEngine;
using Xunit;

public class FacebookTests : OnlineTest
{
    const string Ann = "1001", Bob = "1002", Cid = "1003";
    const string Inbox = "Game/UI/LetterBox", Row0 = "Game/UI/LetterBox/View/Wrap/Row0", Mail = "Game/UI/Menu/StatusBar/Mail";
    const string Picker = "Game/UI/AskFuel", Tiles = "Game/UI/AskFuel/View/Wrap/";
    const string Leaderboard = "Game/UI/FriendLeaderboard", Entries = "Game/UI/FriendLeaderboard/View/Wrap/";
    const string Challenge = "Game/UI/ChallengeFriends", ResultBox = "Game/UI/ChallengeResultBox";
    const string Gauge = "Game/UI/Menu/StatusBar/FuelBar", AskFriends = "Game/UI/Menu/FuelPopup/AskFriends";
    const string Garage = "Game/UI/Menu/Start/Play", Races = "Game/UI/Menu/RaceButton", ToLeaderboard = "Game/UI/Menu/RaceSelection/FriendLeaderboard";
    const string Ghost = "{\"monstername\":\"PrePlayerMonster01\",\"bikename\":\"PreMotobike01\",\"maxrunspeed\":20,\"acceleration\":5,"
        + "\"start\":0.9,\"events\":[{\"t\":3.5,\"id\":0,\"acc\":0.8,\"spd\":21}],\"finish\":63.25}";

    // ---------------------------------------------------------------- sign-in and linking

    [Fact]
    public void SignInButtonLinksTheAccountAndPaysTheFirstLoginGiftOnce()
    {
        // Ann and Bob are graph friends who both play, so signing in as Ann stores Bob as her only
        // game friend on the server.
        StartWith(Ann, Bob);
        SignIn(Ann);
        Assert.Equal(Ann, Cookie.m_FacebookID);
        Player player = ServerPlayer(Ann);
        Assert.Equal(player.Id, Cookie.m_PlayerID);
        Assert.Equal(new[] { Bob }, player.FacebookFriends);
        Assert.Equal("Ann Lee", Label("Game/UI/Menu/Start/SignInFacebook/Label"));
        // The first sign-in pays 10 premium cash.
        Assert.Equal(10, Profile.economy.PremiumCash);

        // Signing out clears the loaded friends and resets the button label.
        SignOut();
        Assert.False(FB.IsLoggedIn);
        Assert.Empty(Singleton<FBFriends>.Instance.friends);
        Assert.Equal("Sign in with Facebook", Label("Game/UI/Menu/Start/SignInFacebook/Label"));
        // A second sign-in finds the same server player, and the cash is still 10, so the
        // first-login gift is not paid twice.
        SignIn(Ann);
        Assert.Equal(player.Id, Cookie.m_PlayerID);
        Assert.Equal(10, Profile.economy.PremiumCash);
    }

    [Fact]
    public void AReturningPlayerIsSignedInAgainUntilSigningOut()
    {
        StartWith(Ann);
        SignIn(Ann);
        // Start relaunches the game, which restores the Facebook session from the saved sign-in
        // without a button press.
        Start();
        Assert.True(Session.IsValid(TELRONEXManager.ValidationAttributes.FacebookAccount));
        Assert.Equal("Ann Lee", Label("Game/UI/Menu/Start/SignInFacebook/Label"));

        SignOut();
        // After a sign-out, a relaunch leaves Facebook logged out.
        Start();
        Assert.False(FB.IsLoggedIn);
        Assert.Equal("Sign in with Facebook", Label("Game/UI/Menu/Start/SignInFacebook/Label"));
    }

    [Fact]
    public void CancelledSignInShowsTheErrorAndLinksNothing()
    {
        StartWith(Ann);
        // A null user id makes the Facebook login come back without a user, the cancelled case.
        SignIn(null);
        Assert.True(Active("Game/UI/MessageBox"));
        Assert.Equal("Facebook sign-in failed. Please try again.", Label("Game/UI/MessageBox/Label"));
        Assert.False(Cookie.IsFBLinked());
        Assert.False(Cookie.IsLoggedIn());
        // Nothing is linked, so no first-login gift is paid.
        Assert.Equal(0, Profile.economy.PremiumCash);
    }

    [Fact]
    public void AnotherFacebookUserThanTheLinkedOneIsTurnedAway()
    {
        StartWith(Ann, Bob);
        SignIn(Ann);
        // The profile stays linked to Ann while Facebook itself is logged out; the next login,
        // started by the mail button, returns Bob instead.
        FB.Logout();
        SocialGraph.LoginUserId = Bob;
        Run("send " + Mail + " OnClick");
        // Two seconds cover the login and the server round trip before the error box is read.
        Engine.RunSeconds(2f);
        Assert.Equal("You are signed in with a different Facebook account than the one linked to this profile.", Label("Game/UI/MessageBox/Label"));
        Assert.False(Active(Inbox));
        Assert.Equal(Ann, Cookie.m_FacebookID);
        // Bob never gets a server player of his own.
        Assert.Null(ServerPlayer(Bob));
    }

    [Fact]
    public void EmailPlayerLinksFacebookAndUnlinkingKeepsTheAccount()
    {
        StartWith(Ann);
        // An email account with no Facebook id, so linking is possible.
        Player player = EmailPlayer("ann@example.com", null);
        SignInWithEmail("ann@example.com");
        // The mail button needs a valid Facebook account, so it logs in as Ann and links her id to
        // the signed-in email player.
        SocialGraph.LoginUserId = Ann;
        Run("send " + Mail + " OnClick");
        Engine.RunSeconds(2f);
        Assert.Equal(Ann, player.FacebookId);
        Assert.Equal(Ann, Cookie.m_FacebookID);
        Assert.True(Active(Inbox));

        // Once the inbox is closed, the menu's Facebook button on a linked profile asks whether to
        // unlink it.
        Run("send " + Inbox + "/Close OnClick", "call Game/UI/Menu MenuOptions OnFBButtonPress");
        Assert.Equal("Unlink your Facebook account from this profile?", Label("Game/UI/QueryBox/Label"));
        Run("send Game/UI/QueryBox/Accept OnClick");
        Engine.RunSeconds(1f);
        // Unlinking clears the id on the server but keeps the same player in the cookie.
        Assert.Null(player.FacebookId);
        Assert.Equal(player.Id, Cookie.m_PlayerID);
        Assert.False(Cookie.IsFBLinked());
        Assert.False(FB.IsLoggedIn);
    }

    [Fact]
    public void LinkingAFacebookIdThatAnotherAccountHoldsIsRefused()
    {
        StartWith(Ann);
        // This player already holds Ann's Facebook id, so linking it to the second email account
        // must fail.
        Player other = EmailPlayer("other@example.com", Ann);
        Player player = EmailPlayer("ann@example.com", null);
        SignInWithEmail("ann@example.com");
        SocialGraph.LoginUserId = Ann;
        Run("send " + Mail + " OnClick");
        Engine.RunSeconds(2f);
        Assert.Equal("This Facebook account is already linked to another player.", Label("Game/UI/MessageBox/Label"));
        Assert.False(Cookie.IsFBLinked());
        Assert.Null(player.FacebookId);
        // The refused link leaves the first holder unchanged.
        Assert.Equal(Ann, other.FacebookId);
        Assert.False(Active(Inbox));
    }

    // ---------------------------------------------------------------- friends and pictures

    [Fact]
    public void FriendsComeWithTheSignInAndTheirPicturesLoadWhileShown()
    {
        StartWith(Ann, Bob, Cid);
        // Re-adding Cid with false turns him into an invite-only friend, so only Bob is stored as
        // a game friend on the server.
        SocialGraph.AddUser(Cid, "Cid Moreno", false);
        SignIn(Ann);
        FBFriend bob = Friend(Bob), cid = Friend(Cid);
        Assert.Equal(FBFriend.FriendType.GameFriend, bob.friendType);
        Assert.Equal(FBFriend.FriendType.InviteOnlyFriend, cid.friendType);
        Assert.Equal(new[] { Bob }, ServerPlayer(Ann).FacebookFriends);
        // The player's own picture loads at sign-in: Ann's file is 2 pixels wide (1001 - 1001 +
        // 2).
        Assert.Equal(2, Get<UITexture>("Game/UI/Menu/Start/SignInFacebook/Picture").mainTexture.width);

        Open(Picker, Gauge, AskFriends);
        // Bob takes the first tile's left half and Cid the right, which shows his last name,
        // Moreno.
        Assert.Equal("Bob", Label(Tiles + "0/Left/FirstName"));
        Assert.Equal("Moreno", Label(Tiles + "0/Right/LastName"));
        // Half a second after the picker opens, Bob's picture is only marked as needed and the
        // tile is still empty.
        Engine.RunSeconds(0.5f);
        Assert.Equal(FBFriendImageResource.State.Needed, bob.imageResource.state);
        Assert.Null(Get<UITexture>(Tiles + "0/Left/Picture").mainTexture);
        Engine.RunSeconds(1f);
        // One second later it has loaded: Bob's picture is 3 wide, Cid's 4 wide.
        Assert.Equal(FBFriendImageResource.State.Loaded, bob.imageResource.state);
        Assert.Equal(3, Get<UITexture>(Tiles + "0/Left/Picture").mainTexture.width);
        Assert.Equal(4, Get<UITexture>(Tiles + "0/Right/Picture").mainTexture.width);
    }

    [Fact]
    public void PicturesShownBrieflyAreDroppedAndOthersLoadOneAtATime()
    {
        StartWith(Ann, Bob, Cid);
        SignIn(Ann);
        FBFriend bob = Friend(Bob), cid = Friend(Cid);
        Open(Picker, Gauge, AskFriends);
        Engine.RunSeconds(0.5f);
        // The picker closes before its pictures finish loading.
        Run("send " + Picker + "/Close OnClick");
        // After the wait, Bob's picture is unwanted, out of the active list and its texture
        // dropped.
        Engine.RunSeconds(3.5f);
        Assert.Equal(FBFriendImageResource.State.Unwanted, bob.imageResource.state);
        Assert.DoesNotContain(bob.imageResource, Singleton<FBFriends>.Instance.activeImageResources);
        Assert.Null(bob.imageResource.texImage);

        Open(Picker, Gauge, AskFriends);
        // Frame by frame, no more than one picture is ever loading, yet by the end both friends'
        // pictures are in.
        for (int frame = 0; frame < 60; frame++)
        {
            Engine.RunFrames(1);
            Assert.True(Singleton<FBFriends>.Instance.activeImageResources.Count(r => r.state == FBFriendImageResource.State.Loading) <= 1);
        }
        Assert.NotNull(bob.imageResource.texImage);
        Assert.NotNull(cid.imageResource.texImage);
    }

    [Fact]
    public void AFullPictureCachePutsTheLeastRecentlyUsedPictureBack()
    {
        StartWith(Ann, Bob, Cid, "1004", "1005");
        SignIn(Ann);
        // With four slots, Ann's picture plus the three tiles shown for "n" fill the cache.
        Singleton<FBFriends>.Instance.cacheSettings.maxCachedImages = 4;
        Open(Picker, Gauge, AskFriends);
        // "n" matches Bob Stone, Cid Moreno and Eve Tanaka but not Dee Park.
        Filter("n");
        Engine.RunSeconds(2f);
        Assert.Equal(new[] { "Bob", "Cid", "Eve" }, new[] { "0/Left", "0/Right", "1/Left" }.Select(t => Label(Tiles + t + "/FirstName")));
        Assert.NotNull(Friend(Bob).imageResource.texImage);

        // "park" matches Dee Park, so the filter ignores case. Loading her picture needs a fifth
        // slot, and the test expects Bob's picture to be the one given back.
        Filter("park");
        Engine.RunSeconds(2f);
        Assert.Equal("Dee", Label(Tiles + "0/Left/FirstName"));
        // Dee's picture is 5 wide (1004 - 1001 + 2).
        Assert.Equal(5, Get<UITexture>(Tiles + "0/Left/Picture").mainTexture.width);
        Assert.Equal(FBFriendImageResource.State.Unwanted, Friend(Bob).imageResource.state);
        Assert.Null(Friend(Bob).imageResource.texImage);
        Assert.NotNull(Friend(Cid).imageResource.texImage);
        Assert.NotNull(Friend("1005").imageResource.texImage);
        // Ann's, Cid's and Eve's pictures stay cached.
        Assert.NotNull(Friend(Ann).imageResource.texImage);
    }

    // ---------------------------------------------------------------- inbox

    [Fact]
    public void FuelRequestIsAnsweredWithAGiftThatAddsFuel()
    {
        StartWith(Ann, Bob);
        SignIn(Bob);
        Open(Picker, Gauge, AskFriends);
        // Ann, Bob's only friend, fills the first tile; picking her and pressing Send makes one
        // fuel request.
        Run("send " + Tiles + "0/Left OnClick", "send " + Picker + "/Send OnClick");
        Engine.RunSeconds(0.5f);
        SocialGraph.Request asked = SocialGraph.RequestsTo(Ann).Single();
        Assert.Equal("FuelRequest", asked.Message);
        Assert.Equal("fuel", asked.ObjectId);
        Assert.False(Active(Picker));
        SignOut();

        SignIn(Ann);
        // Ann's mail button counts the request and its icon tween runs.
        Assert.Equal("1", Label(Mail + "/Count"));
        Assert.True(Get<TweenRotation>(Mail + "/Icon").enabled);
        OpenInbox();
        Assert.Equal("Bob Stone is asking for fuel.", Label(Row0 + "/Ask/Subtitle"));
        // Accepting a fuel request deletes it and answers Bob with a FuelConfirm gift.
        Run("send " + Row0 + "/Ask OnClick", "send " + Inbox + "/Accept OnClick");
        Engine.RunSeconds(0.5f);
        Assert.Empty(SocialGraph.RequestsTo(Ann));
        Assert.Equal("FuelConfirm", SocialGraph.RequestsTo(Bob).Single().Message);
        Assert.False(Active(Row0 + "/Ask"));
        // The count drops to zero and the icon stops.
        Assert.Equal("0", Label(Mail + "/Count"));
        Assert.False(Get<TweenRotation>(Mail + "/Icon").enabled);
        Run("send " + Inbox + "/Close OnClick");
        SignOut();

        SignIn(Bob);
        UseFuel(3);
        OpenInbox();
        Assert.Equal("Ann Lee sent you fuel.", Label(Row0 + "/Package/Subtitle"));
        Run("send " + Row0 + "/Package OnClick", "send " + Inbox + "/Accept OnClick");
        Engine.RunSeconds(0.5f);
        // The gift is accepted after 3 fuel were used, and the tank ends at 9.
        Assert.Equal(9, Profile.economy.currentFuel);
        Assert.Empty(SocialGraph.RequestsTo(Bob));
    }

    [Fact]
    public void AGiftWaitsWhileTheTankIsFullAndFillsItOnlyToTheMaximum()
    {
        StartWith(Ann, Bob);
        // The gift is sent before Ann's first sign-in, while her tank is still full.
        Send(Bob, Ann, "FuelConfirm", OGActionType.Send, "fuel", "{\"version\":0}");
        SignIn(Ann);
        OpenInbox();
        Run("send " + Row0 + "/Package OnClick", "send " + Inbox + "/Accept OnClick");
        // With a full tank the accept is refused, and the gift and its row stay.
        Assert.Equal("Your fuel tank is already full.", Label("Game/UI/MessageBox/Label"));
        Assert.Single(SocialGraph.RequestsTo(Ann));
        Assert.True(Active(Row0 + "/Package"));

        Run("send Game/UI/MessageBox/OK OnClick");
        UseFuel(1);
        Run("send " + Row0 + "/Package OnClick", "send " + Inbox + "/Accept OnClick");
        Engine.RunSeconds(0.5f);
        // With only one fuel used, the gift fills the tank to 10 and no further.
        Assert.Equal(10, Profile.economy.currentFuel);
        Assert.Empty(SocialGraph.RequestsTo(Ann));

        // A gift taken meanwhile on the player's other phone: its delete fails, and the busy
        // screen still closes.
        Run("send " + Inbox + "/Close OnClick");
        SignOut();
        Send(Bob, Ann, "FuelConfirm", OGActionType.Send, "fuel", "{\"version\":0}");
        SignIn(Ann);
        UseFuel(2);
        OpenInbox();
        // The request is deleted straight through the graph API before the accept, so the accept's
        // own delete fails.
        FB.API("/" + SocialGraph.RequestsTo(Ann).Single().Id, HttpMethod.DELETE, null);
        Run("send " + Row0 + "/Package OnClick", "send " + Inbox + "/Accept OnClick");
        Engine.RunSeconds(0.5f);
        Assert.False(Active("Game/UI/BusyScreen"));
    }

    [Fact]
    public void RequestsFromOneFriendShareARowAndEachAnswerTakesOne()
    {
        StartWith(Ann, Bob);
        // Two requests from the same friend.
        Send(Bob, Ann, "FuelRequest", OGActionType.AskFor, "fuel", "{\"version\":0}");
        Send(Bob, Ann, "FuelRequest", OGActionType.AskFor, "fuel", "{\"version\":0}");
        SignIn(Ann);
        Assert.Equal("2", Label(Mail + "/Count"));
        OpenInbox();
        // They share one row that shows a count of 2; the second row has no request.
        Assert.Equal("2", Label(Row0 + "/Ask/Count"));
        Assert.False(Active("Game/UI/LetterBox/View/Wrap/Row1/Ask"));
        Run("send " + Row0 + "/Ask OnClick", "send " + Inbox + "/Accept OnClick");
        Engine.RunSeconds(0.5f);
        // One accept takes just one request and sends one confirm.
        Assert.Single(SocialGraph.RequestsTo(Ann));
        Assert.Single(SocialGraph.RequestsTo(Bob));
        Assert.Equal("1", Label(Row0 + "/Ask/Count"));
        Assert.Equal("1", Label(Mail + "/Count"));
    }

    [Fact]
    public void InvalidRequestsAreDeletedAndOnesForOtherObjectsLeftOut()
    {
        StartWith(Ann, Bob);
        // Four requests that are not shown as fuel requests: version 1, an unknown message with no
        // action, a confirm with no action or object, and one for the "gift" object.
        Send(Bob, Ann, "FuelRequest", OGActionType.AskFor, "fuel", "{\"version\":1}");
        Send(Bob, Ann, "Hello", null, null, "{\"version\":0}");
        Send(Bob, Ann, "FuelConfirm", null, null, null);
        Send(Bob, Ann, "FuelRequest", OGActionType.AskFor, "gift", "{\"version\":0}");
        SignIn(Ann);
        Assert.Equal("2", Label(Mail + "/Count"));
        OpenInbox();
        // Opening the inbox deletes the invalid three on the graph; the "gift" one is kept but
        // gets no row.
        Assert.Equal("gift", SocialGraph.RequestsTo(Ann).Single().ObjectId);
        Assert.False(Active(Row0 + "/Ask"));

        Run("send " + Inbox + "/Close OnClick");
        // Closing the inbox leaves the icon tween running.
        Assert.True(Get<TweenRotation>(Mail + "/Icon").enabled);
        SignOut();
        Assert.Equal("0", Label(Mail + "/Count"));
        Assert.False(Get<TweenRotation>(Mail + "/Icon").enabled);
        // Signing out zeroes the count, stops the tween and turns the icon back to no rotation.
        Assert.Equal(Quaternion.identity, Get<Transform>(Mail + "/Icon").rotation);
    }

    // ---------------------------------------------------------------- challenges, leaderboard, sharing

    [Fact]
    public void FriendChallengeIsSentRacedAgainstTheGhostAndItsResultShared()
    {
        StartWith(Ann, Bob);
        // Bike01 on Tier01 gives Ann a bike of the challenge's tier later on.
        Ride("Bike01", "Tier01");
        SignIn(Bob);
        // Bob's time on the friend board: 63.25 seconds stored as 63250000, with the ghost
        // recording.
        Singleton<RaceLeaderboard>.Instance.UploadScore("Tier01Friend", 63250000, JSONObject.Parse(Ghost));
        Engine.RunSeconds(0.5f);
        Open(Leaderboard, Garage, Races, ToLeaderboard);
        Assert.Equal("Bob Stone", Label(Entries + "Entry0/Name"));
        // The leaderboard shows the score as seconds with three decimals.
        Assert.Equal("63.250", Label(Entries + "Entry0/Time"));
        Run("send " + Leaderboard + "/Close OnClick");
        // The leaderboard closed just before, so its button is pressed again and then its
        // Challenge button.
        Open(Challenge, ToLeaderboard, Leaderboard + "/Challenge");
        Run("send " + Challenge + "/View/Wrap/0/Left OnClick", "send " + Challenge + "/Send OnClick");
        Engine.RunSeconds(0.5f);
        SocialGraph.Request sent = SocialGraph.RequestsTo(Ann).Single();
        JSONObject data = JSONObject.Parse(sent.Data);
        Assert.Equal("ChallengeRequest", sent.Message);
        Assert.Equal("challenge", sent.ObjectId);
        // The challenge data carries Bob's server player id, the tier as a number and the
        // challenge type.
        Assert.Equal(ServerPlayer(Bob).Id, data.GetString("playerID"));
        Assert.Equal(1, data.GetNumber("tier"));
        Assert.Equal("Friend", data.GetString("type"));
        BackToTheStart();
        SignOut();

        SignIn(Ann);
        OpenInbox();
        Assert.Equal("Friend challenge - Tier 01", Label(Row0 + "/Challenge/Title"));
        Assert.Equal("Bob Stone challenges you to a race.", Label(Row0 + "/Challenge/Subtitle"));
        Run("send " + Row0 + "/Challenge OnClick", "send " + Inbox + "/Accept OnClick");
        // Accepting starts the friend race against Bob's ghost, with its end time and one event,
        // and recording switched on.
        Engine.RunSeconds(0.5f);
        RaceManager race = Singleton<RaceManager>.Instance;
        Assert.True(race.challengeActive);
        Assert.Equal("FriendTier01", Singleton<GameManager>.Instance.selectedTrackData.Name_of_the_track);
        RacePlaybackData ghost = Singleton<RacePlayback>.Instance.playbackData.Single();
        Assert.Equal(Bob, ghost.userID);
        Assert.Equal(63.25f, ghost.endTime);
        Assert.Single(ghost.events);
        Assert.True(Singleton<RaceRecorder>.Instance.enableRecording);
        Assert.Equal(MenuMainScript.MenuState.InGame, Singleton<MenuMainScript>.Instance.menuState);
        // The race costs one fuel, and the request is deleted.
        Assert.Equal(9, Profile.economy.currentFuel);
        Assert.Empty(SocialGraph.RequestsTo(Ann));

        // The race's outro: Ann crossed the line ahead of the ghost.
        race.raceSessionStats.resultList.Add(new RaceManager.RacerResult(0, 61f, false, Racer(MonsterMain.ControllerType.Player)));
        // Ann, at 61, is ahead of the ghost at 63.25.
        race.raceSessionStats.resultList.Add(new RaceManager.RacerResult(1, 63.25f, false, Racer(MonsterMain.ControllerType.Playback)));
        // Ending the challenge shows Ann's win and sends Bob a result request in which the
        // challenger did not win.
        race.DeactivateChallenge(true);
        Assert.Equal("You won the challenge against Bob Stone!", Label(ResultBox + "/Body"));
        JSONObject result = JSONObject.Parse(SocialGraph.RequestsTo(Bob).Single().Data);
        Assert.False(result.GetBoolean("challengerwon"));
        Assert.False(race.challengeActive);
        Run("send " + ResultBox + "/Close OnClick");
        SignOut();

        // Back to the menus; Bob, on the start screen of his phone.
        Singleton<GameManager>.Instance.RaceOver();
        // RaceOver and a second of play bring the menus back before the switch to the start
        // screen.
        Engine.RunSeconds(1f);
        Singleton<MenuMainScript>.Instance.SwitchState(MenuMainScript.MenuState.Start);
        SignIn(Bob);
        OpenInbox();
        Assert.Equal("Challenge result - Tier 01", Label(Row0 + "/Result/Title"));
        // Show on a result row opens the result box from Bob's side, and the request is deleted.
        Run("send " + Row0 + "/Result OnClick", "send " + Inbox + "/Show OnClick");
        Engine.RunSeconds(0.5f);
        Assert.Equal("Challenge lost", Label(ResultBox + "/Title"));
        Assert.Equal("You lost the challenge against Ann Lee. Try again!", Label(ResultBox + "/Body"));
        Assert.Empty(SocialGraph.RequestsTo(Bob));
        // Share posts the loss as Bob and closes the box.
        Run("send " + ResultBox + "/Share OnClick");
        Engine.RunSeconds(0.5f);
        SocialGraph.Post post = SocialGraph.Posts.Single();
        Assert.Equal(Bob, post.FromId);
        Assert.Equal("I lost a monster truck race against Ann Lee. Next time I win!", post.LinkDescription);
        Assert.False(Active(ResultBox));
    }

    [Fact]
    public void AChallengeNeedsAPostedTimeABikeOfItsTierAndTheChallengersTime()
    {
        StartWith(Ann, Bob);
        // Bike07 is used, and Bob has posted no time on Tier01.
        Ride("Bike07", "Tier01");
        SignIn(Bob);
        Open(Challenge, Garage, Races, ToLeaderboard, Leaderboard + "/Challenge");
        Run("send " + Challenge + "/View/Wrap/0/Left OnClick", "send " + Challenge + "/Send OnClick");
        Engine.RunSeconds(0.5f);
        // Without a posted time the send is refused and no request goes out.
        Assert.Equal("Post a score on this tier first, then you can challenge your friends.", Label("Game/UI/MessageBox/Label"));
        Assert.Empty(SocialGraph.RequestsTo(Ann));
        // The screen is not left busy: sending again asks again.
        Run("send Game/UI/MessageBox/OK OnClick", "send " + Challenge + "/Send OnClick");
        Engine.RunSeconds(0.5f);
        Assert.True(Active("Game/UI/MessageBox"));
        Run("send Game/UI/MessageBox/OK OnClick", "send " + Challenge + "/Close OnClick");
        BackToTheStart();
        SignOut();

        // The challenger's player id here names no server player, so the time cannot be fetched.
        Send(Bob, Ann, "ChallengeRequest", OGActionType.AskFor, "challenge", "{\"version\":0,\"playerID\":\"gone\",\"tier\":1,\"type\":\"Friend\"}");
        SignIn(Ann);
        OpenInbox();
        Run("send " + Row0 + "/Challenge OnClick", "send " + Inbox + "/Accept OnClick");
        Engine.RunSeconds(0.5f);
        // The check for a bike of the challenge's tier fails first; the request stays and no
        // challenge starts.
        Assert.Equal("You need a bike of the same tier as the challenge to accept it.", Label("Game/UI/MessageBox/Label"));
        Assert.Single(SocialGraph.RequestsTo(Ann));
        Assert.False(Singleton<RaceManager>.Instance.challengeActive);

        Run("send Game/UI/MessageBox/OK OnClick");
        // With a tier 1 bike that check passes, but starting fails on the missing player and the
        // menu stays on the start screen.
        Ride("Bike01", "Tier01");
        Run("send " + Row0 + "/Challenge OnClick", "send " + Inbox + "/Accept OnClick");
        Engine.RunSeconds(1f);
        Assert.Equal("The challenge could not be started. Please try again later.", Label("Game/UI/MessageBox/Label"));
        Assert.False(Singleton<RaceManager>.Instance.challengeActive);
        Assert.Equal(MenuMainScript.MenuState.Start, Singleton<MenuMainScript>.Instance.menuState);
    }

    [Fact]
    public void FriendLeaderboardRacesTheLastTwoPickedGhosts()
    {
        StartWith(Ann, Bob, Cid, "1004");
        // Three friends' times, posted in rank order.
        PostTime(Bob, 63.25f);
        PostTime(Cid, 64f);
        PostTime("1004", 65.5f);
        Ride("Bike01", "Tier01");
        SignIn(Ann);
        Open(Leaderboard, Garage, Races, ToLeaderboard);
        Engine.RunSeconds(1.5f);
        Assert.Equal(new[] { "Bob Stone", "Cid Moreno", "Dee Park" }, new[] { 0, 1, 2 }.Select(i => Label(Entries + "Entry" + i + "/Name")));
        // The leaderboard ranks by time, so Cid, the second entry, shows rank 2.
        Assert.Equal("2", Label(Entries + "Entry1/Rank"));
        // Bob's picture, 3 wide, loads on his entry.
        Assert.Equal(3, Get<UITexture>(Entries + "Entry0/Picture").mainTexture.width);
        // Three entries are picked, but only the last two stay selected, so the first pick is
        // dropped.
        Run("send " + Entries + "Entry0 OnClick", "send " + Entries + "Entry1 OnClick", "send " + Entries + "Entry2 OnClick");
        Assert.False(Active(Entries + "Entry0/Selected"));
        Assert.True(Active(Entries + "Entry2/Selected"));

        Run("send " + Leaderboard + "/Play OnClick");
        Engine.RunSeconds(0.5f);
        // Play races the two selected friends' ghosts, Cid's and Dee's.
        Assert.Equal(new[] { Cid, "1004" }, Singleton<RacePlayback>.Instance.playbackData.Select(d => d.userID));
        Assert.True(Singleton<RacePlayback>.Instance.enablePlayback);
        Assert.Equal("FriendTier01", Singleton<GameManager>.Instance.selectedTrackData.Name_of_the_track);
        Assert.Equal(MenuMainScript.MenuState.InGame, Singleton<MenuMainScript>.Instance.menuState);
        Assert.False(Active(Leaderboard));
    }

    [Fact]
    public void ShareOnFacebookSignsInFirstAndPostsTheBrag()
    {
        StartWith(Ann);
        // The race-done screen is switched on by hand, without running a race.
        host.commands.Find("Game/UI/Menu/RaceDone", false).SetActive(true);
        // With no login user the share's sign-in fails and nothing is posted.
        SocialGraph.LoginUserId = null;
        Run("send Game/UI/Menu/RaceDone/ShareOnFacebook OnClick");
        Engine.RunSeconds(2f);
        Assert.Empty(SocialGraph.Posts);
        Assert.Equal("Facebook sign-in failed. Please try again.", Label("Game/UI/MessageBox/Label"));

        SocialGraph.LoginUserId = Ann;
        // After the error, sharing again signs in as Ann and posts the brag.
        Run("send Game/UI/MessageBox/OK OnClick", "send Game/UI/Menu/RaceDone/ShareOnFacebook OnClick");
        Engine.RunSeconds(2f);
        SocialGraph.Post post = SocialGraph.Posts.Single();
        Assert.Equal(Ann, post.FromId);
        Assert.EndsWith("/?challenge_brag=" + Ann, post.Link);
        Assert.Equal("I just won a monster truck race. Can you beat me?", post.LinkDescription);
        // The share's sign-in also links Ann to the profile.
        Assert.Equal(Ann, Cookie.m_FacebookID);
    }

    // ---------------------------------------------------------------- helpers

    /// <summary>The bike the player rides and the tier last picked in race selection.</summary>
    void Ride(string bike, string tier)
    {
        // Unlocked first, so equipping the bike succeeds.
        Profile.vehicleDatabase.UnlockVehicle(bike);
        Profile.vehicleDatabase.EquipVehicle(bike);
        Profile.gameProgression.lastPlayedTier = tier;
    }

    /// <summary>A friend's run on FriendTier01 from his own phone: his player and best time with its ghost.</summary>
    void PostTime(string facebookId, float time)
    {
        // Server players and boards are read and changed only under its SyncRoot lock, as every
        // server helper here does.
        lock (server.SyncRoot)
        {
            // The id is built from the Facebook id: "1003" gives "player-1003".
            Player p = new Player { Id = "player-" + facebookId, GameId = GameServer.DefaultGameId, FacebookId = facebookId, Confirmed = true };
            server.Players[p.Id] = p;
            Server.Leaderboard board = server.Games[GameServer.DefaultGameId].Leaderboards.Single(b => b.FriendlyId == "Tier01Friend");
            // The score is the time times 1,000,000 (64 gives 64000000). The ghost's "63.25" is
            // replaced by the time written in invariant culture so the JSON keeps a dot.
            board.Scores.Add(new Score { PlayerId = p.Id, Value = (long)(time * 1000000), Data = Ghost.Replace("63.25", time.ToString(System.Globalization.CultureInfo.InvariantCulture)) });
        }
    }

    /// <summary>A racer of the race's results, as the race spawns it.</summary>
    static MonsterMain Racer(MonsterMain.ControllerType type)
    {
        GameObject go = new GameObject(type.ToString());
        // The object is deactivated before MonsterMain is added, so Unity runs none of that
        // component's callbacks.
        go.SetActive(false);
        MonsterMain racer = go.AddComponent<MonsterMain>();
        racer.controllerType = type;
        return racer;
    }

    /// <summary>The status bar's mail button: the inbox opens once the account is valid.</summary>
    void OpenInbox()
    {
        Run("send " + Mail + " OnClick");
        Engine.RunSeconds(0.5f);
        Assert.True(Active(Inbox));
    }

    /// <summary>A request sent earlier from a friend's phone (while this game is signed out).</summary>
    void Send(string from, string to, string message, OGActionType? action, string objectId, string data)
    {
        // The current login user is saved so the sender's login and logout leave it as it was.
        string user = SocialGraph.LoginUserId;
        SocialGraph.LoginUserId = from;
        FB.Login("", null);
        FB.AppRequest(message, action, objectId, new[] { to }, data, "", null);
        FB.Logout();
        SocialGraph.LoginUserId = user;
    }

    /// <summary>Races run since the tank was last topped up: fuel used, the refill clock restarted.</summary>
    void UseFuel(int fuel)
    {
        Profile.economy.UseFuel(fuel);
        // Adding zero fuel with the flag set changes no fuel.
        Singleton<MonsterFuelManager>.Instance.AddFuel(0, true);
    }

    FBFriend Friend(string id)
    {
        return Singleton<FBFriends>.Instance.FindFriendData(id);
    }

    /// <summary>The buttons on the way to a Facebook screen, tapped in turn (the fuel gauge is
    /// pressed); the last one opens the screen once the account is valid.</summary>
    void Open(string screen, params string[] buttons)
    {
        foreach (string b in buttons)
        {
            // The gauge takes a press; every other button takes a click.
            Run("send " + b + (b == Gauge ? " OnPress true" : " OnClick"));
            Engine.RunSeconds(0.5f);
        }
        Assert.True(Active(screen));
    }

    /// <summary>From the friend leaderboard: its close button, and back past the garage to the start screen.</summary>
    void BackToTheStart()
    {
        // Two back presses lead from the race selection past the garage to the start screen.
        Run("send " + Leaderboard + "/Close OnClick", "send Game/UI/Menu/BackButton OnClick", "send Game/UI/Menu/BackButton OnClick");
        Assert.Equal(MenuMainScript.MenuState.Start, Singleton<MenuMainScript>.Instance.menuState);
    }

    /// <summary>Typing in the picker's search input (its change runs UpdateFilter).</summary>
    void Filter(string text)
    {
        // The filter is run by a direct call after the input's value is set.
        Run("set " + Picker + "/Search UIInput value " + text, "call " + Picker + " SelectFriendsScreen UpdateFilter");
    }

    /// <summary>The graph's users (each with a picture file of its own size), friends of each
    /// other, then the game's first start past the tutorial.</summary>
    void StartWith(params string[] ids)
    {
        string[] names = { "Ann Lee", "Bob Stone", "Cid Moreno", "Dee Park", "Eve Tanaka" };
        // Pictures are written under the save path so each user gets a local file URL.
        Directory.CreateDirectory(Path.Combine(settings.savePath, "pictures"));
        foreach (string id in ids)
        {
            // Ids must run from 1001 to 1005: "1004" gives index 3, Dee Park, and a picture 5
            // pixels wide and 2 high.
            int n = int.Parse(id) - 1001;
            string file = Path.Combine(settings.savePath, "pictures", id + ".png");
            File.WriteAllBytes(file, new Texture2D(n + 2, 2).EncodeToPNG());
            SocialGraph.AddUser(id, names[n], true, "file://" + file);
        }
        // Every pair becomes friends; four ids make six pairs.
        for (int i = 0; i < ids.Length; i++)
        {
            for (int j = i + 1; j < ids.Length; j++)
            {
                SocialGraph.AddFriends(ids[i], ids[j]);
            }
        }
        Boot();
        // The tutorial is turned off after the boot so the menus lead straight to the tested
        // screens.
        Profile.tutorialProgression.tutorialModeActive = false;
    }

    Player EmailPlayer(string email, string facebookId)
    {
        lock (server.SyncRoot)
        {
            Player p = new Player { Id = email.Split('@')[0] + "-id", GameId = GameServer.DefaultGameId, Email = email, Password = "secret", Confirmed = true, FacebookId = facebookId };
            server.Players[p.Id] = p;
            return p;
        }
    }

    /// <summary>A cancelled Facebook sign-in registers the device; then the account sign-in screen's login.</summary>
    void SignInWithEmail(string email)
    {
        // The error box from the cancelled sign-in is dismissed before the account login.
        SignIn(null);
        Run("send Game/UI/MessageBox/OK OnClick");
        Cookie.m_Username = email;
        Singleton<TELRONEXAccountManager>.Instance.LoginTELRONEX(email, "secret");
        Engine.RunSeconds(1f);
        Assert.True(Cookie.IsLoggedIn());
    }

    Player ServerPlayer(string facebookId)
    {
        lock (server.SyncRoot)
        {
            // Returns null when no player holds the Facebook id.
            return server.Players.Values.FirstOrDefault(p => p.FacebookId == facebookId);
        }
    }

    T Get<T>(string path) where T : Component
    {
        return host.commands.Find(path, false).GetComponent<T>();
    }

    string Label(string path)
    {
        return Get<UILabel>(path).text;
    }

    bool Active(string path)
    {
        // Only the object's own active flag is read, not whether its parents are active.
        return host.commands.Find(path, false).activeSelf;
    }
}
