// Screenshots: screenshots from the screenshot cameras, the race results' thumbnails and
// full-screen view, the photo album (browse, save to the gallery through the Android Native
// stand-in, share), the in-race screenshot's pause, timeout and limit, and the Everyplay replay.
using System.Linq;
using OBRIFEN;
using UnityEngine;
using Xunit;

public class ScreenshotTests : RaceTest
{
    /// <summary>
    /// screenshotList holds the textures taken in the current race session.
    /// </summary>
    static ScreenshotManager Shots { get { return Singleton<ScreenshotManager>.Instance; } }

    void Take(string camera)
    {
        // The named screenshot camera and two true flags are passed to TakeScreenshot, and the 0.2
        // s wait lets the capture finish before the list is read.
        Run("call Game/Managers ScreenshotManager TakeScreenshot @Game/RaceCamera/Screenshot/" + camera + " true true", "wait 0.2");
    }

    /// <summary>The tier's grindable training on the first bike, under way.</summary>
    void StartATrainingRace()
    {
        BootToRaceSelection("Bike01", 0, "TrainingRaceIntro01", "TrainingRaceIntro02");
        Profile.gameProgression.playedTracks.Add("TrainingRaceIntro03*");
        StartRace("Training");
        // Countdown ends with the race under way; each caller taps or not from here.
        Countdown();
    }

    /// <summary>No tap at the jump: the crash, and a tap on to the race results.</summary>
    void CrashToTheResults()
    {
        Assert.True(RunUntil(() => Player.monsterState == MonsterMain.MonsterState.RaceCrashed, 10));
        Tap();
        Assert.True(RunUntil(() => MenuMainScript.Instance.menuState == MenuMainScript.MenuState.RaceDone, 2));
    }

    [Fact]
    public void ShotsShowAfterTheRaceAndTheAlbumSavesThem()
    {
        StartATrainingRace();
        Take("Front");
        Take("Side");
        Assert.Equal(2, Shots.screenshotList.Count);
        // Each shot is screen-sized, and after the capture the camera is off with no target
        // texture.
        Assert.Equal(Screen.width, Shots.screenshotList[0].width);
        Assert.False(Obj("Game/RaceCamera/Screenshot/Front").GetComponent<Camera>().enabled);
        Assert.Null(Obj("Game/RaceCamera/Screenshot/Front").GetComponent<Camera>().targetTexture);

        // The results show the shots as thumbnails; a thumbnail opens full screen and saves.
        CrashToTheResults();
        Assert.True(Obj("Game/UI/Menu/Screenshots/Thumbs").activeSelf);
        // Thumb slots are numbered from 1, so with two shots slot 2 holds the second and slot 3
        // stays empty.
        Assert.Same(Shots.screenshotList[1], Obj("Game/UI/Menu/Screenshots/Thumbs/2").GetComponent<UITexture>().mainTexture);
        Assert.Null(Obj("Game/UI/Menu/Screenshots/Thumbs/3").GetComponent<UITexture>().mainTexture);
        int saved = AndroidCamera.instance.savedImages.Count;
        Run("send Game/UI/Menu/Screenshots/Thumbs/2 OnClick");
        Assert.True(Obj("Game/UI/Menu/Screenshots/Full").activeSelf);
        Assert.False(Obj("Game/UI/Menu/Screenshots/Thumbs").activeSelf);
        // Save adds the shot to AndroidCamera's saved images, and the click on Full then goes back
        // to the thumbnails.
        Run("send Game/UI/Menu/Screenshots/Full/Save OnClick", "send Game/UI/Menu/Screenshots/Full OnClick");
        Assert.Equal(saved + 1, AndroidCamera.instance.savedImages.Count);
        Assert.Equal(Screen.width, AndroidCamera.instance.savedImages.Last().width);
        Assert.True(Obj("Game/UI/Menu/Screenshots/Thumbs").activeSelf);

        // The results' album pages round through the shots and saves the one shown.
        Run("send Game/UI/Menu/RaceDone/PhotoAlbum OnClick");
        UITexture photo = Obj("Game/UI/Menu/PhotoAlbum/Photo").GetComponent<UITexture>();
        Assert.Same(Shots.screenshotList[0], photo.mainTexture);
        // Left from the first photo wraps round to the last of the two; Right twice from there
        // comes back to it.
        Run("send Game/UI/Menu/PhotoAlbum/Left OnClick");
        Assert.Same(Shots.screenshotList[1], photo.mainTexture);
        Run("send Game/UI/Menu/PhotoAlbum/Right OnClick", "send Game/UI/Menu/PhotoAlbum/Right OnClick");
        Assert.Same(Shots.screenshotList[1], photo.mainTexture);
        Run("send Game/UI/Menu/PhotoAlbum/Save OnClick");
        Assert.Equal(saved + 2, AndroidCamera.instance.savedImages.Count);
        Assert.Equal("The photo has been saved.", Obj("Game/UI/MessageBox/Label").GetComponent<UILabel>().text);
        Run("send Game/UI/Menu/PhotoAlbum/Close OnClick");
        Assert.False(Obj("Game/UI/Menu/PhotoAlbum").activeSelf);
    }

    [Fact]
    public void AnEmptyAlbumOffersNothingAndExtraShotsAreTrimmedToTheSlots()
    {
        StartATrainingRace();
        CrashToTheResults();
        Run("send Game/UI/Menu/RaceDone/PhotoAlbum OnClick");
        Assert.True(Obj("Game/UI/Menu/PhotoAlbum").activeSelf);
        // With no shots the album hides its save, share and paging buttons.
        foreach (string b in new[] { "Save", "Share", "Left", "Right" })
            Assert.False(Obj("Game/UI/Menu/PhotoAlbum/" + b).activeSelf);
        Run("send Game/UI/Menu/PhotoAlbum/Close OnClick");

        // The restart's race: six shots, four on the results; leaving them ends the session.
        Run("send Game/UI/Menu/RaceDone/Buttons/Restart OnClick");
        Assert.True(WaitForStart());
        Countdown();
        // Six shots are taken, but only four are kept, one for each thumbnail slot; Next leaves
        // the results and clears the list.
        for (int i = 0; i < 6; i++) Take("Front");
        CrashToTheResults();
        Assert.Equal(4, Shots.screenshotList.Count);
        Run("send Game/UI/Menu/RaceDone/Buttons/Next OnClick", "wait 1");
        Assert.Empty(Shots.screenshotList);
    }

    [Fact]
    public void InRaceShotsPauseTheGameAndKeepToTheirTimeoutAndLimit()
    {
        Boot();
        // Adds a MonsterTrackUIManager under Test/TrackUI before the in-race shot is taken.
        Run("new Test/TrackUI MonsterTrackUIManager");
        MonsterScreenshotManager inRace = Singleton<MonsterScreenshotManager>.Instance;
        inRace.TakeInGameScreenshot();
        Run("wait 0.1");
        // The game is paused 0.1 s after the shot and running again by 0.4 s.
        Assert.True(Singleton<GameManager>.Instance.IsGamePaused());
        Run("wait 0.3");
        Assert.False(Singleton<GameManager>.Instance.IsGamePaused());

        inRace.TakeInGameScreenshot();
        // A call while the timeout is 0.2 does not reset it, so a shot inside the timeout is
        // refused.
        inRace.timeoutCurrent = 0.2f;
        inRace.TakeInGameScreenshot();
        Assert.Equal(0.2f, inRace.timeoutCurrent);
        Run("wait 0.3");

        // The list is filled to maxScreenshots with 1x1 textures. The next call takes no shot, so
        // the timeout stays at or below 0 and the game stays unpaused.
        for (int i = 0; i < inRace.maxScreenshots; i++) Shots.screenshotList.Add(new Texture2D(1, 1));
        inRace.TakeInGameScreenshot();
        Assert.True(inRace.timeoutCurrent <= 0);
        Assert.False(Singleton<GameManager>.Instance.IsGamePaused());
    }

    [Fact]
    public void TheReplayButtonPlaysTheLastRecording()
    {
        Boot();
        Everyplay.StartRecording();
        Run("wait 1");
        Everyplay.StopRecording();
        // Verbose output, so the replay's log line reaches the captured output checked below.
        host.settings.verbose = true;
        Run("call Game/UI/Menu/Replay EveryplayFunctions PlayLastRecordingEndRace");
        Assert.Contains("[Everyplay] Playing the last recording (1.0 s)", output.ToString());
    }

    [Fact]
    public void ASignedInPlayerSharesTheAlbumPhotoOnFacebook()
    {
        UseServer(false);
        // A user exists but nobody is signed in, so the first Share uploads nothing.
        Facebook.SocialGraph.AddUser("1001", "Ann Lee");
        StartATrainingRace();
        Take("Front");
        CrashToTheResults();
        Run("send Game/UI/Menu/RaceDone/PhotoAlbum OnClick", "send Game/UI/Menu/PhotoAlbum/Share OnClick", "wait 2");
        Assert.Empty(Facebook.SocialGraph.Photos);

        Facebook.SocialGraph.LoginUserId = "1001";
        // Once that user is signed in, Share uploads one photo owned by them, and the busy screen
        // is gone after it.
        Run("send Game/UI/Menu/PhotoAlbum/Share OnClick", "wait 3");
        Assert.Equal("1001", Facebook.SocialGraph.Photos.Single().OwnerId);
        Assert.False(Obj("Game/UI/BusyScreen").activeSelf);
    }
}
