/*
 * Plays the game end to end through Game, one test for each of its jobs. Each test launches a
 * seeded run, sometimes at a chosen stage, and drives it with text commands such as tap, swipe,
 * wait, restart and esc. It then steps frames with Game.Until until some state appears, and
 * asserts on the game's singletons, UI components, the ball's body and the engine's list of
 * started sounds. By default each launch gets a fresh PlayerPrefs folder, so saved scores and
 * stages don't leak between tests. Only the last test relaunches with keepPrefs to read back what
 * its first launch saved.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of the game, each played the way a player would.</summary>
public class JobTests
{
    /// <summary>
    /// Shown means active in the hierarchy, so an element under an inactive parent counts as hidden
    /// even if its own object is active.
    /// </summary>
    static bool Shown(Component c) => c.gameObject.activeInHierarchy;

    [Fact]
    public void LaunchShowsTheReadyScreenOverABuiltCourse()
    {
        Game.Launch(1);
        var maker = GStageMaker.Instance;
        var lands = Engine.ActiveComponents<LandInformation>().ToList();
        Assert.Equal(12, maker.prefabList.Count);
        // Each prefab index on the course contributes makeAmount lands. The two extra lands are
        // the start land and the last land, which the next two asserts find at either end of the
        // list.
        Assert.Equal(maker.prefabList.Sum(i => maker.landPrefab[i].GetComponent<LandInformation>().makeAmount) + 2, lands.Count);
        Assert.Equal("StartLand(Clone)", lands.First().gameObject.name);
        Assert.True(lands.Last().isLastLand);
        // A missing tag result turns into an empty array, so Assert.Single fails both when there
        // is no pin group and when the lookup finds nothing.
        Assert.Single(GameObject.FindGameObjectWithTag("PinParent") is GameObject pins ? new[] { pins } : new GameObject[0]);
        // On average there are more than four scenery objects for every land.
        Assert.True(Engine.ActiveComponents<Transform>().Count(t => t.gameObject.name.StartsWith("Scenery")) > 4 * lands.Count);
        // The vectors are compared as formatted strings rather than as exact floats; the ball
        // waits at height 25 with a kinematic body until the tap.
        Assert.Equal(new Vector3(0, 25, 0).ToString(), Game.Ball.transform.position.ToString());
        Assert.True(Game.Body.isKinematic);
        Assert.True(Shown(Game.UI.text_BestScore) && Shown(Game.UI.Image_Title) && Shown(Game.UI.tutorialBar) && !Shown(Game.UI.text_Score));
        Assert.Equal("1", Game.UI.stageBar.text_presentStage.text);
        Assert.Equal("2", Game.UI.stageBar.text_nextStage.text);
        // The launch picks the camera background from the fog-and-camera palette.
        Assert.Contains((Color32)Camera.main.backgroundColor, Game.UI.fogAndCameraColor.Select(c => c));
        // Zero means the canvas matches width on the default 1080 by 1920 screen; RuleTests checks
        // that a wider screen gives 1.
        Assert.Equal(0, Game.UI.GetComponent<CanvasScaler>().matchWidthOrHeight);
    }

    [Fact]
    public void TapStartsPlay()
    {
        Game.Launch(1);
        Game.Do("tap");
        // Status 1 is play. The other tests use 0 for the ready screen and 2 for the result
        // screen.
        Assert.Equal(1, Game.UI.sceneStatus);
        Assert.True(Shown(Game.UI.text_Score) && !Shown(Game.UI.Image_Title) && !Shown(Game.UI.tutorialBar));
        Assert.False(Game.Body.isKinematic);
        Assert.Contains("inGameStartSound", Engine.soundsStarted);
        Game.Do("wait 0.5");
        // Once the body stops being kinematic, gravity pulls the ball more than a unit below its
        // start height of 25 within half a second.
        Assert.True(Game.Ball.transform.position.y < 24);
    }

    [Fact]
    public void SwipeMovesTheBallSideways()
    {
        Game.Launch(1);
        Game.Do("tap", "wait 1.2", "swipe 200");
        // 200 pixels on the swipe plate, times the sensitivity of 4.
        Assert.InRange(Game.Ball.transform.position.x, 2.2f, 2.6f);
    }

    [Fact]
    public void CameraFollowsWidensAndTurnsAtTheEnd()
    {
        Game.Launch(1);
        var rig = GCameraController.Instance;
        Game.Do("tap", "wait 0.9");
        // During the first fall the field of view widens past its resting value of 80.
        Assert.True(Camera.main.fieldOfView > 80.5f);
        // While normal follow is on, the rig copies the ball's z and y exactly.
        Assert.Equal(Game.Ball.transform.position.z, rig.transform.position.z);
        Assert.Equal(Game.Ball.transform.position.y, rig.transform.position.y);
        // Reaching the last land switches off normal follow and centers the fixed camera. The
        // camera then eases its local rotation to a 20 degree pitch within two seconds.
        Game.Until(() => Game.LandName == "LastLand(Clone)");
        Assert.False(rig.normalCamerafollow);
        Assert.True(MainCameraFix.Instance.isCenter);
        Game.Until(() => rig.cameraRotChangeEnd, 2);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(new Vector3(20, 0, 0)), Camera.main.transform.localRotation));
    }

    [Fact]
    public void EachPlatformTypeMovesTheBallItsOwnWay()
    {
        // Stage 3 is used so that the course contains boost, bumper and gatter lands as well as
        // plain ones.
        Game.Launch(1, stage: 3);
        var speeds = new System.Collections.Generic.Dictionary<string, float>();
        Game.Do("tap");
        Game.Until(() =>
        {
            // Forward speed is recorded only while the ball rests on a land, meaning its vertical
            // speed is exactly zero, and only when the land's type isn't 1. A later land with the
            // same name overwrites the earlier entry, and recording stops at the first course
            // clear.
            if (Game.LandName != "" && Game.Mover.thisLand.GetComponent<LandInformation>().thisType != 1 && Game.Body.velocity.y == 0)
                speeds[Game.LandName] = Game.Body.velocity.z;
            return GDataBank.Instance.stageStack == 1;
        });
        Assert.Equal(40f, speeds["PlainLand(Clone)"]);
        Assert.Equal(60f, speeds["BoostLand(Clone)"]);
        // The bumper speed is checked to one decimal place only.
        Assert.Equal(100f, speeds["BumperLand(Clone)"], 1);
        Assert.Equal(40f, speeds["GatterLand(Clone)"]);
    }

    [Fact]
    public void ScoreCountsTenASecondAndFlyingScoreIsAddedOnLanding()
    {
        Game.Launch(1);
        Game.Do("tap", "wait 1");
        // Ten points a second for one second gives at most 10. The range allows up to two points
        // fewer from frame timing.
        Assert.InRange(GDataBank.Instance.nowScore, 8, 10);
        // Waits for a trampoline jump that has banked more than 20 flying points. By then the
        // flying score text is on screen and the tally sound has started.
        Game.Until(() => Game.LandName == "TrampolineLand(Clone)" && GDataBank.Instance.flyingScore > 20);
        Assert.True(Shown(Game.UI.text_FlyingScore));
        Assert.Contains("flyingTallyUpStartSound", Engine.soundsStarted);
        int flying = 0, before = 0;
        Game.Until(() =>
        {
            // Remembers the last nonzero flying score and the main score at that moment, until the
            // ball reaches another land.
            if (GDataBank.Instance.flyingScore > 0) { flying = GDataBank.Instance.flyingScore; before = GDataBank.Instance.nowScore; }
            return Game.LandName != "TrampolineLand(Clone)";
        });
        // One extra frame lets the landing message appear before the messages are read.
        Engine.Frame();
        Assert.Contains("+ " + flying, Game.Messages);
        // The main score rises by the flying score, plus one if a ten-a-second tick falls in the
        // same span.
        Assert.InRange(GDataBank.Instance.nowScore - before, flying, flying + 1);
    }

    [Fact]
    public void PerfectLandingAddsTheBonus()
    {
        Game.Launch(1);
        Game.Do("tap");
        Game.Until(() => Game.Mover.perfectCombo == 1);
        // Starting from 100, the first combo adds 100 × 2 to give 300, the amount the PERFECT
        // message shows.
        Assert.Equal(300, GDataBank.Instance.perfectScore);
        Assert.Contains("PERFECT!\n+300", Game.Messages);
        Assert.Contains("combo1", Engine.soundsStarted);
        Assert.True(Game.Mover.perfectEffect[0].isPlaying);
        // A WhitePan image appears as part of the perfect landing.
        Assert.Contains(Engine.ActiveComponents<Image>(), i => i.gameObject.name == "WhitePan(Clone)");
    }

    [Fact]
    public void FallingOffAPlatformShowsTheResultScreen()
    {
        Game.Launch(1);
        Game.Do("tap");
        // Once the ball is on the first plain land, a 5000 swipe drives it to the steering limit
        // and off the land, and the result screen must appear within three seconds.
        Game.Until(() => Game.LandName == "PlainLand(Clone)");
        Game.Do("swipe 5000");
        Game.Until(() => Game.UI.sceneStatus == 2, 3);
        Game.Do("wait 1");
        Assert.True(GPlayerSpawner.Instance.isPlayerDead);
        Assert.True(Shown(Game.UI.button_Restart.transform) && Shown(Game.UI.scroeIs) && Shown(Game.UI.text_BestScore));
        // The first death makes this run's score the best score, both in PlayerPrefs and on
        // screen.
        Assert.Equal(GDataBank.Instance.nowScore, PlayerPrefs.GetInt("BestScore", 0));
        Assert.Equal("" + GDataBank.Instance.nowScore, Game.UI.text_BestScore.text);
        Assert.Contains("dieSound", Engine.soundsStarted);
        // The music source drops to 0.3 volume on death; the restart test checks that it returns
        // to 0.8.
        Assert.Equal(0.3f, GSoundController.Instance.GetComponent<AudioSource>().volume, 2);
    }

    [Fact]
    public void RestartBuildsANewCourseAndReturnsToTheMainScreen()
    {
        // A death past a gatter, which locks steering for the rest of that run.
        Game.Launch(7);
        // Seed 7 with a 330 swipe steers the ball through a gatter. The test waits for the camera
        // to register the gatter, then for the death.
        Game.Do("tap", "wait 1.2", "swipe 330");
        Game.Until(() => GCameraController.Instance.isGatter);
        Game.Until(() => Game.UI.sceneStatus == 2);
        var oldStart = GStageMaker.Instance.nowStartLand;
        Game.Do("restart", "wait 0.5");
        Assert.Equal(0, Game.UI.sceneStatus);
        Assert.Equal(0, GDataBank.Instance.nowScore);
        Assert.False(Shown(Game.UI.button_Restart.transform));
        // The old start land compares equal to null after the restart, so it was destroyed, and
        // the maker now holds new start and last lands.
        Assert.True(oldStart == null && GStageMaker.Instance.nowStartLand != null && GStageMaker.Instance.nowLastLand != null);
        Assert.Equal(new Vector3(0, 25, 0).ToString(), Game.Ball.transform.position.ToString());
        Game.Do("tap", "wait 1");
        Assert.Equal(0.8f, GSoundController.Instance.GetComponent<AudioSource>().volume, 2);
        // Steering works again after the restart, which shows the gatter lock didn't carry over
        // into the new run.
        Game.Do("wait 0.2", "swipe 200");
        Assert.True(Game.Ball.transform.position.x > 2);
    }

    [Fact]
    public void FinishingACourseCountsThePinsAndStartsTheNext()
    {
        Game.Launch(1);
        Game.Do("tap");
        int theme = Game.UI.beforeColorNum;
        Game.Until(() => GDataBank.Instance.stageStack == 1);
        Assert.Contains("stageStackClearSound", Engine.soundsStarted);
        // A clear must change the theme index, and the background map must take the color stored
        // at the new index.
        Assert.NotEqual(theme, Game.UI.beforeColorNum);
        Assert.Equal((Color)Game.UI.bacgroundMapColor[Game.UI.beforeColorNum], Game.UI.backgroundMap.color);
        Assert.Contains(Engine.ActiveComponents<Image>(), i => i.gameObject.name == "WhitePan(Clone)" && i.color.r == 0);
        // After one clear, slot 1 of the stage bar shows the small filled sprite and slot 2 the
        // small empty one.
        Assert.Equal(Game.UI.stageBar.fillStatus_small, Game.UI.stageBar.stageStackRects[1].sprite);
        Assert.Equal(Game.UI.stageBar.emptyStatus_small, Game.UI.stageBar.stageStackRects[2].sprite);
        // Play carries straight on into the next course with no ready screen: the body stays
        // dynamic and the status stays 1.
        Assert.False(Game.Body.isKinematic);
        Assert.Equal(1, Game.UI.sceneStatus);
    }

    [Fact]
    public void PinsSoundOnceEach()
    {
        Game.Launch(1);
        Game.Do("tap");
        // The pin score text stays empty until the pins are scored.
        Game.Until(() => GameObject.FindGameObjectWithTag("PinScoreText").GetComponent<TextMeshPro>().text != "");
        var group = GameObject.FindGameObjectWithTag("PinParent").transform;
        // This sequence is lazy, so each pin's flag is read when the final assert counts it.
        var pins = Enumerable.Range(0, group.childCount).Select(i => group.GetChild(i).GetComponent<BowlingPinInfo>());
        var sounds = Engine.soundsStarted.Where(s => s.StartsWith("pinAnd")).ToList();
        Assert.Contains(sounds, s => s.StartsWith("pinAndSphere"));
        Assert.Contains(sounds, s => s.StartsWith("pinAndPin"));
        // Each pin that has played its sound has isSoundAvailabe set to false. Matching that count
        // to the number of pin sounds means no pin plays its sound twice.
        Assert.Equal(pins.Count(p => !p.isSoundAvailabe), sounds.Count);
    }

    [Fact]
    public void MusicNeverRepeatsATrackAtOnce()
    {
        Game.Launch(3);
        // Clearing the list first limits the check to tracks started during the next 30 seconds.
        // At least seven must start, and no two in a row may share a name.
        Engine.soundsStarted.Clear();
        Game.Do("wait 30");
        var tracks = Engine.soundsStarted.Where(s => s.StartsWith("music")).ToList();
        Assert.True(tracks.Count >= 7);
        Assert.All(tracks.Zip(tracks.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));
    }

    [Fact]
    public void TwoQuickEscapesQuit()
    {
        Game.Launch(1);
        // Two escapes a second apart don't quit; two escapes with no wait between them do.
        Game.Do("esc", "wait 1", "esc");
        Assert.False(Application.quitRequested);
        Game.Do("esc", "esc");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void ProgressFollowsTheBall()
    {
        Game.Launch(1);
        Game.Do("tap", "wait 3");
        var fill = Game.UI.GetComponent<ProgressBar>().fillProduct;
        // The slider's value is the ball's z cut to an int, and its maximum is the last land's z.
        // The Slider stub clamps the value into its range.
        Assert.Equal((int)Game.Ball.transform.position.z, Game.UI.progressBar.value);
        Assert.Equal((int)GDataBank.Instance.lastLandposZ, Game.UI.progressBar.maxValue);
        float early = fill.fillAmount;
        Game.Do("wait 3");
        // The fill image's amount is above zero after three seconds and keeps growing as the ball
        // moves forward.
        Assert.True(early > 0 && fill.fillAmount > early);
    }

    [Fact]
    public void BestScoreAndStageAreKeptAcrossLaunches()
    {
        Game.Launch(1);
        Game.Do("tap");
        // Forcing the stack to 4 makes the next clear the fifth, which raises the stage to 2 and
        // saves the best score.
        GDataBank.Instance.stageStack = 4;
        Game.Until(() => GDataBank.Instance.PresentStage_LOCAL == 2);
        int best = GDataBank.Instance.BestScore_LOCAL;
        Assert.True(best > 0);
        // The relaunch keeps the PlayerPrefs folder, so the ready screen shows the saved best
        // score and stage 2.
        Game.Launch(1, keepPrefs: true);
        Assert.Equal("" + best, Game.UI.text_BestScore.text);
        Assert.Equal("2", Game.UI.stageBar.text_presentStage.text);
    }
}
