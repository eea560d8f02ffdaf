using UnityEngine;
using Xunit;

public class CameraHudTests : RaceTest
{
    static MonsterCameraManager Cameras { get { return MonsterCameraManager.Instance; } }
    static Transform Final { get { return Cameras.finalCameraTransformObject.transform; } }
    static MonsterIndicator3DPlayerTarget Indicator { get { return MonsterTrackUIManager.Instance.playerIndicator; } }

    static void AssertNear(Vector3 expected, Vector3 actual, float within = 0.05f)
    {
        Assert.True((expected - actual).magnitude < within, "expected " + expected + ", got " + actual);
    }

    [Fact]
    public void TheCameraFollowsThePlayerAndTheHudShowsTheRaceAsItGoes()
    {
        BootToRaceSelection(null);
        StartRace("Training");
        Countdown();
        Run("wait 0.5");
        // The follow camera: its camera's pose as an offset from the player.
        Assert.Same(Cameras.cameraControllerList[0], Cameras.activeCameraController);
        AssertNear(Player.GetCameraTargetPosition() + new Vector3(0, 3, -10), Final.position);
        // The track guide: the indicator rides with the player and shows the first area's icon.
        AssertNear(Player.transform.position + MonsterTrackUIManager.Instance.playerIndicatorOffset, Indicator.transform.position);
        Assert.Equal(MonsterIndicator3DPlayerTarget.DisplayIcon.BoostLoop, Indicator.m_Current);

        DriveTo(24.8f);
        Tap();
        Run("wait 0.6");
        Assert.Equal(MonsterIndicator3DPlayerTarget.DisplayIcon.Jump, Indicator.m_Current);
        // The rating of the press, and its score over the indicator.
        MonsterUIAccuracyDisplay accuracy = UIManager.Instance.accuracyDisplay;
        Assert.True(accuracy.gameObject.activeSelf);
        int rating = UIManager.Instance.GetAccuracySettings(UIManager.Instance.multiplierJumpData, Stats.playerStuntScore / 100f, out Color colour, out string term);
        Assert.Equal(term, accuracy.labelLocalization.Term);
        Assert.Equal(colour, accuracy.label.color);
        Assert.Equal(Stats.playerStuntScore.ToString(), ActiveScoreText());

        // The jump's arc shows as the player comes to the jump; its camera area slows time down.
        DriveTo(53);
        Assert.True(Find("Game/Race/Curve0"));
        DriveTo(58.8f);
        Tap();
        Assert.True(DriveTo(64));
        Run("wait 0.4");
        Assert.Equal(Find("Track/Course/JumpCam/Controller"), Cameras.activeCameraController.gameObject);
        Assert.Equal(0.5f, AdvancedTime.scaleGame1, 2);
        Assert.True(DriveTo(83));
        Run("wait 0.4");
        Assert.Same(Cameras.cameraControllerList[0], Cameras.activeCameraController);
        Assert.Equal(1f, AdvancedTime.scaleGame1, 2);

        // The finish's slow motion; a tap ends it.
        Assert.True(RunUntil(() => Race.raceState == RaceManager.RaceState.FinishLine, 15));
        Run("wait 0.2");
        Assert.True(AdvancedTime.scaleGame1 < 0.5f);
        Tap();
        Assert.Equal(1f, AdvancedTime.scaleGame1);
    }

    static string ActiveScoreText()
    {
        foreach (MonsterUIScoreDisplay d in Object.FindObjectsOfType<MonsterUIScoreDisplay>())
            if (d.gameObject.activeInHierarchy) return d.label.text;
        return null;
    }

    [Fact]
    public void AShakeFromThePlayersRiderOffsetsTheCameraAndABotsDoesNot()
    {
        BootToRaceSelection("Bike01", 0, "TrainingRaceIntro01", "TrainingRaceIntro02");
        StartRace("League");
        Countdown();
        GameObject shake = Resources.Load<GameObject>("Prefabs/UI/Race/CameraShake");
        Race.racerList[1].monsterAnimator.targetModel.GetComponent<MonsterAnimationEvent>().ActivateCameraShake(shake);
        Assert.Null(Cameras.activeCameraShake);
        Player.monsterAnimator.targetModel.GetComponent<MonsterAnimationEvent>().ActivateCameraShake(shake);
        GameObject active = Cameras.activeCameraShake;
        Assert.NotNull(active);
        Assert.True((bool)active.GetComponent<Animator>().m_Parameters[Animator.StringToHash("Start")]);
        // The shake animation's pose, in the camera's own frame.
        active.transform.localPosition = new Vector3(0, 0.5f, 0);
        Run("wait 0.1");
        AssertNear(Player.GetCameraTargetPosition() + new Vector3(0, 3, -10) + Final.rotation * new Vector3(0, 0.5f, 0), Final.position);

        // The debug slow-motion keys (read at the physics steps, which a tenth of the time scale
        // makes rare: F5 is held until one comes).
        Run("key F3");
        Assert.Equal(0.1f, Time.timeScale);
        Input.Press(KeyCode.F5);
        Run("wait 0.5");
        Input.Release(KeyCode.F5);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheBlendAreaBlendsTheCameraTowardItsTarget()
    {
        BootToRaceSelection(null);
        StartRace("Training");
        RaceWell();
        MonsterCameraAreaDistanceCurve blend = Get<MonsterCameraAreaDistanceCurve>("Track/Course/BlendCam");
        Assert.True(DriveTo(116));
        Assert.Same(blend, Cameras.activeBlendCameraArea);
        Assert.InRange(blend.blendvalue, 0.1f, 0.9f);
        Assert.True(DriveTo(133));
        Assert.Null(Cameras.activeBlendCameraArea);
        // Left at the area's target pose.
        AssertNear(Player.GetCameraTargetPosition() + new Vector3(-6, 2, 4), Final.position, 0.5f);
    }
}
