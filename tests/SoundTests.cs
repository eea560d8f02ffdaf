// Sound: audio events through the pool, clip choice, volume and pitch, limits, fades,
// categories, occlusion, the music tracks and the music and sound toggles kept in the options.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests : GameTest
{
    /// <summary>
    /// Looks the object up through the host's command finder, with false as its second argument,
    /// and returns the T component on it.
    /// </summary>
    T Get<T>(string path) where T : Component { return host.commands.Find(path, false).GetComponent<T>(); }

    /// <summary>Event data as a scene holds it: CLIPS placeholder clips named NAME0.., then fields.</summary>
    AudioEventData Data(string name, int clips, params string[] fields)
    {
        // Each event's data lives on its own object under Test, made through the command interface
        // along with an AudioSource.
        string p = "Test/" + name;
        Run("new " + p + " AudioEventData AudioSource");
        for (int i = 0; i < clips; i++)
            Run("add " + p + " AudioEventData SoundDefinitions {}", "set " + p + " AudioEventData SoundDefinitions[" + i + "].AudioClipDef asset:" + name + i);
        // Each field is a member path and value, as the set command takes them, such as
        // PlaybackMode ModeSequential.
        foreach (string f in fields) Run("set " + p + " AudioEventData " + f);
        return Get<AudioEventData>(p);
    }

    static AudioEvent Create(AudioEventData data)
    {
        return AudioManager.CreateAudioEvent(data, 0, null);
    }

    static AudioSource Source(AudioEvent ae) { return ae.GetComponent<AudioSource>(); }

    [Fact]
    public void MenuClickPlaysFromThePoolAndTheMusicSwitchIsSavedWithTheOptions()
    {
        Boot();
        AudioEvent music = Get<AudioEvent>("Game/Audio/Music/Menu");
        Assert.True(music.IsPlaying());

        Run("send Game/UI/Menu/Start/Options OnClick");
        // The click plays as an auto-delete event, the only one in the manager's list, and it
        // comes from the pool.
        AudioEvent click = AudioManager.Instance.aAutoDeleteAudioEvent.Single();
        Assert.NotNull(click.GetComponent<PoolObject>());
        Assert.StartsWith("ui_click_", Source(click).clip.name);
        Assert.InRange(Source(click).volume, 0.8f, 1f);
        Assert.InRange(Source(click).pitch, 0.95f, 1.05f);

        Run("send Game/UI/Menu/Options/Left/Music OnClick", "wait 0.1");
        // Turning the music off brings its volume to 0 after a short wait but keeps it playing.
        Assert.Equal(0f, Source(music).volume);
        Assert.True(music.IsPlaying());

        Run("send Game/UI/Menu/BackButton OnClick", "wait 1.5");
        // By 1.5 s the click has ended, left the list and returned to the pool inactive, and the
        // music choice has been saved with the options.
        Assert.Empty(AudioManager.Instance.aAutoDeleteAudioEvent);
        Assert.False(click.gameObject.activeSelf);
        Assert.True(OBRIFEN.PlayerProfilerManager.Load("default").gameOptions.muteMusic);
    }

    [Fact]
    public void SavedSoundSwitchIsAppliedWhenTheProfileLoads()
    {
        Boot();
        // Turning sounds off sets NGUI's global mute; the second Boot then loads the saved
        // profile.
        Run("send Game/UI/Menu/Start/Options OnClick", "send Game/UI/Menu/Options/Left/Sounds OnClick", "send Game/UI/Menu/BackButton OnClick");
        Assert.True(NGUITools.globalMute);

        Boot();
        // On load, the saved choice mutes the SFX and Voice categories but not Music, and the
        // option toggles show the same.
        Assert.True(Get<AudioEventCategory>("Game/Audio/Master/SFX").IsMuted());
        Assert.True(Get<AudioEventCategory>("Game/Audio/Master/Voice").IsMuted());
        Assert.False(Get<AudioEventCategory>("Game/Audio/Master/Music").IsMuted());
        Run("send Game/UI/Menu/Start/Options OnClick");
        Assert.False(Get<ToggleSounds>("Game/UI/Menu/Options/Left/Sounds").state);
        Assert.True(Get<ToggleMusic>("Game/UI/Menu/Options/Left/Music").state);
    }

    [Fact]
    public void ClipChoiceFollowsThePlaybackMode()
    {
        Boot();
        // The seed is set after Boot so that the random clip choice repeats from run to run.
        UnityEngine.Random.seed = 3;
        AudioEvent noRepeat = Create(Data("r", 3, "PlaybackMode ModeRandomNoRepeat"));
        var played = new List<string>();
        for (int i = 0; i < 9; i++)
        {
            noRepeat.Play();
            played.Add(Source(noRepeat).clip.name);
        }
        for (int round = 0; round < 3; round++)
            Assert.Equal(3, played.Skip(round * 3).Take(3).Distinct().Count());
        Assert.NotEqual(played[2], played[3]);
        Assert.NotEqual(played[5], played[6]);

        AudioEvent sequential = Create(Data("s", 3, "PlaybackMode ModeSequential"));
        var order = new List<string>();
        for (int i = 0; i < 4; i++)
        {
            sequential.Play();
            order.Add(Source(sequential).clip.name);
        }
        // Sequential play starts from the second clip, s1, and wraps from s2 back to s0.
        Assert.Equal(new[] { "s1", "s2", "s0", "s1" }, order);

        // With p0's probability at 0, that clip never comes up in 30 plays.
        AudioEvent weighted = Create(Data("p", 3, "PlaybackMode ModeProbability", "SoundDefinitions[0].Probability 0"));
        for (int i = 0; i < 30; i++)
        {
            weighted.Play();
            Assert.NotEqual("p0", Source(weighted).clip.name);
        }
    }

    [Fact]
    public void VolumeAndPitchMultiplyTheirFactors()
    {
        Boot();
        AudioEventData data = Data("v", 1, "InitVolumeMin 0.5", "InitVolumeMax 0.5", "TimerType ttGame1");
        // The game time scale and the master volume are both 0.5, and the wait lets the category
        // volume take effect.
        AdvancedTime.scaleGame1 = 0.5f;
        Get<AudioEventCategory>("Game/Audio/Master").SetVolume(0.5f);
        Run("wait 0.1");
        AudioManager.PlayAudioEvent(data, null, 0.8f);
        AudioEvent ae = AudioManager.Instance.aAutoDeleteAudioEvent.Last();
        // The volume is the play call's 0.8 times the event's fixed 0.5 times the master's 0.5,
        // which is 0.2; the pitch follows the game time scale of 0.5.
        Assert.Equal(0.8f * 0.5f * 0.5f, Source(ae).volume, 4);
        Assert.Equal(0.5f, Source(ae).pitch, 4);
    }

    [Fact]
    public void PlaysBeyondTheEventOrCategoryLimitAreDropped()
    {
        Boot();
        AudioEventData data = Data("l", 1, "MaxPlayBack 2");
        AudioEvent[] events = { Create(data), Create(data), Create(data) };
        foreach (AudioEvent ae in events) ae.Play();
        // MaxPlayBack 2 lets two of the three plays run; stopping one then makes room for the
        // third.
        Assert.Equal(new[] { true, true, false }, events.Select(e => e.IsPlaying()));
        events[0].Stop(true);
        events[2].Play();
        Assert.True(events[2].IsPlaying());

        AudioEventData voice = Data("voice", 1, "Category @Game/Audio/Master/Voice");
        AudioEvent first = Create(voice), second = Create(voice);
        first.Play();
        second.Play();
        // The Voice category's limit drops the second play while the first is running.
        Assert.True(first.IsPlaying());
        Assert.False(second.IsPlaying());
    }

    [Fact]
    public void FadesRunOverTheirTimesAndAFadedOutEventEnds()
    {
        Boot();
        AudioEvent ae = Create(Data("f", 1, "FadeInOut.FadeInTime 1", "FadeInOut.FadeOutTime 0.5"));
        ae.Loop = true;
        ae.Play();
        Run("wait 0.5");
        // Halfway through the 1 s fade in, the volume is partway up; after 1.2 s it is full.
        Assert.InRange(Source(ae).volume, 0.2f, 0.8f);
        Run("wait 0.7");
        Assert.Equal(1f, Source(ae).volume);

        // Stop(false) lets the 0.5 s fade out run, so the event is still stopping at 0.25 s and
        // has ended by 0.65 s, with no event left active under the master.
        ae.Stop(false);
        Run("wait 0.25");
        Assert.True(ae.IsStopping());
        Assert.InRange(Source(ae).volume, 0.2f, 0.8f);
        Run("wait 0.4");
        Assert.False(ae.IsPlaying());
        Assert.Equal(0, Get<AudioEventCategory>("Game/Audio/Master").ActiveCount);
    }

    [Fact]
    public void CategoriesMutePauseAndStopTheirEventsAndTheirChildren()
    {
        Boot();
        AudioEvent music = Get<AudioEvent>("Game/Audio/Music/Menu");
        AudioEventCategory master = Get<AudioEventCategory>("Game/Audio/Master");
        AudioEventCategory sfx = Get<AudioEventCategory>("Game/Audio/Master/SFX");

        master.Mute(true);
        Run("wait 0.1");
        // Muting the master takes the menu music to volume 0, and unmuting brings it back to 1.
        Assert.Equal(0f, Source(music).volume);
        master.Mute(false);
        Run("wait 0.1");
        Assert.Equal(1f, Source(music).volume);

        // A paused event keeps its place and goes on when resumed, then ends with its clip.
        AudioEvent shot = Create(Data("pause", 1, "Category @Game/Audio/Master/SFX"));
        shot.Play();
        sfx.Pause(true);
        Run("wait 2");
        Assert.True(shot.IsPlaying());
        // While paused, the event still counts as playing but its AudioSource does not; once
        // resumed, the clip carries on and then ends.
        Assert.False(Source(shot).isPlaying);
        sfx.Pause(false);
        Run("wait 0.1");
        Assert.True(Source(shot).isPlaying);
        Run("wait 1.2");
        Assert.False(shot.IsPlaying());

        shot.Play();
        // Stopping the master with true ends the SFX shot and the music and clears the SFX
        // category's count.
        master.Stop(true);
        Run("wait 0.1");
        Assert.False(shot.IsPlaying());
        Assert.False(music.IsPlaying());
        Assert.Equal(0, sfx.ActiveCount);
    }

    [Fact]
    public void AnOccludedEventIsMuffledAndQuieter()
    {
        Boot();
        Run("new Test/Listener AudioListener", "set Test/Listener GameObject transform.position 100,0,-10",
            "new Test/Wall BoxCollider", "set Test/Wall GameObject transform.position 100,0,0", "set Test/Wall BoxCollider size 10,10,1");
        AudioManager.Instance.LocalAudioListener = Get<AudioListener>("Test/Listener");
        AudioEvent ae = Create(Data("o", 1));
        ae.transform.position = new Vector3(100, 0, 10);
        ae.Loop = true;
        ae.Play();
        Run("wait 3");
        // After 3 s behind the wall the event is quieter and low-pass filtered below 44000 Hz; 10
        // s after the wall is turned off it is back to full volume and unfiltered.
        Assert.True(Source(ae).volume < 0.99f);
        Assert.True(ae.GetComponent<AudioLowPassFilter>().enabled);
        Assert.True(ae.GetComponent<AudioLowPassFilter>().cutoffFrequency < 44000f);

        Run("call Test/Wall GameObject SetActive false", "wait 10");
        Assert.True(Source(ae).volume > 0.99f);
        Assert.False(ae.GetComponent<AudioLowPassFilter>().enabled);
    }

    [Fact]
    public void MusicSwitchesTracks()
    {
        Boot();
        RaceAudio tracks = Singleton<RaceManager>.Instance.commonRaceAudio;
        MonsterAudioManager.PlayMusic(tracks.MusicRaceStart, true);
        // Starting a second track stops the first, and StopMusic stops the one playing.
        MonsterAudioManager.PlayMusic(tracks.MusicSting, true);
        Assert.False(tracks.MusicRaceStart.IsPlaying());
        Assert.True(tracks.MusicSting.IsPlaying());
        MonsterAudioManager.StopMusic();
        Assert.False(tracks.MusicSting.IsPlaying());
    }

    [Fact]
    public void RaceMusicBendsOnAMissedJumpAndDipsInTheAir()
    {
        Boot();
        RaceAudio race = Singleton<RaceManager>.Instance.commonRaceAudio;
        race.musicFail.Activate();
        Run("wait 0.4");
        // The fail curve bends the race music's pitch to about 0.6 at 0.4 s, and back to 1 a
        // second later.
        Assert.Equal(0.6f, race.MusicRaceStart.Pitch, 1);
        Run("wait 1");
        Assert.Equal(1f, race.MusicRaceStart.Pitch);

        // The in-air effect fades the music's volume down to 0.6, and fading it out brings the
        // volume back to 1.
        race.musicInAir.ActivateFadeIn();
        Run("wait 0.5");
        Assert.Equal(0.6f, race.MusicRaceStart.Volume, 2);
        race.musicInAir.ActivateFadeOut();
        Run("wait 0.5");
        Assert.Equal(1f, race.MusicRaceStart.Volume);

        // A curve without a target stays idle.
        var idle = new AudioPitchCurve { pitch = race.musicFail.pitch };
        idle.Activate();
        idle.Update(0.4f);
    }

    [Fact]
    public void ALooperReplaysAfterARandomPauseOnceTheShotHasEnded()
    {
        Boot();
        // The looper's object carries the event, its source, its filter and the looper; a minimum
        // and maximum interval of 0.5 fix the pause at 0.5 s.
        Run("new Test/Birds AudioEvent AudioSource AudioLowPassFilter AudioEventOneShotLooper");
        AudioEvent birds = Get<AudioEvent>("Test/Birds");
        birds.Initialize(Data("b", 1), 0, null);
        Run("set Test/Birds AudioEventOneShotLooper minimumInterval 0.5", "set Test/Birds AudioEventOneShotLooper maximumInterval 0.5");
        AdvancedTime.scaleGame1 = 1f;
        Run("wait 0.1");
        Assert.True(birds.IsPlaying());
        Run("wait 1.1");
        // The shot has ended by 1.2 s, and one second later, past the 0.5 s pause, it is playing
        // again.
        Assert.False(birds.IsPlaying());
        Run("wait 1");
        Assert.True(birds.IsPlaying());
    }
}
