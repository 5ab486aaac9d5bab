/*
 * Checks the rules, branches and error paths that the game's jobs rest on, from course building
 * and scoring to the camera, the screen and land physics. Each test launches through Game with a
 * fixed seed, and often a stage, so the generated course comes out the same on every run. Commands
 * and frame steps then drive the run, and the asserts read values from the game's singletons and
 * components. A few tests launch twice in one body, and each launch starts a fresh run.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// The text stays empty until the pins are scored, which makes it the wait condition for the
    /// pin tests.
    /// </summary>
    static string PinText => GameObject.FindGameObjectWithTag("PinScoreText").GetComponent<TextMeshPro>().text;

    [Theory]
    [InlineData(1, 12)]
    [InlineData(20, 55)]
    [InlineData(45, 100)]
    public void CourseLengthGrowsWithTheStageUpToOneHundred(int stage, int platforms)
    {
        // The course has 12 platforms at stage 1 and 55 at stage 20. Stage 45 already reaches the
        // cap of 100.
        Game.Launch(1, stage);
        Assert.Equal(platforms, GStageMaker.Instance.prefabList.Count);
    }

    [Fact]
    public void TheFifthClearRaisesTheStageAndWidensThePlatformChoice()
    {
        Game.Launch(1);
        Game.Do("tap");
        for (int clear = 1; clear <= 4; clear++)
        {
            // Through the first four clears, the course uses platform indices up to 2 only, and
            // the stage stays at 1. Each clear gets up to a minute.
            Assert.True(GStageMaker.Instance.prefabList.Max() <= 2);
            Game.Until(() => GDataBank.Instance.stageStack == clear, 60);
            Assert.Equal(1, GDataBank.Instance.PresentStage_LOCAL);
        }
        // Clearing the list isolates the sounds of the fifth clear.
        Engine.soundsStarted.Clear();
        Game.Until(() => GDataBank.Instance.PresentStage_LOCAL == 2, 60);
        // The stack resets to 0 when the stage rises, and the current score is saved as the best
        // score.
        Assert.Equal(0, GDataBank.Instance.stageStack);
        Assert.Contains("stageClearSound", Engine.soundsStarted);
        Assert.Equal(GDataBank.Instance.nowScore, GDataBank.Instance.BestScore_LOCAL);
        // Built while the stack stood at 4: one platform kind more.
        Assert.Contains(3, GStageMaker.Instance.prefabList);
        // After the reset, slot 4 of the stage bar shows the large empty sprite.
        Assert.Equal(Game.UI.stageBar.emptyStatus_large, Game.UI.stageBar.stageStackRects[4].sprite);
    }

    [Fact]
    public void SwipeIsHeldWithinTheLimits()
    {
        Game.Launch(1);
        // While the ball drops onto the start land.
        Game.Do("tap", "swipe 5000");
        // Steering clamps x exactly to the camera controller's inGameMax, and the reverse swipe
        // clamps it to inGameMin.
        Assert.Equal(GCameraController.Instance.inGameMax, Game.Ball.transform.position.x);
        Game.Do("swipe -5000");
        Assert.Equal(GCameraController.Instance.inGameMin, Game.Ball.transform.position.x);
    }

    [Fact]
    public void TheGatterShowsItsTextAndLocksSteering()
    {
        Game.Launch(3);
        Game.Do("tap");
        Game.Until(() => Game.LandName == "GatterLand(Clone)");
        // One extra frame lets the GATTER message appear before the messages are read.
        Engine.Frame();
        Assert.Contains("GATTER", Game.Messages);
        // Once the ball is past the gatter, a swipe leaves x unchanged and player control is off.
        float x = Game.Ball.transform.position.x;
        Game.Do("swipe 300");
        Assert.Equal(x, Game.Ball.transform.position.x);
        Assert.False(GCameraController.Instance.playerControllEnable);
    }

    [Fact]
    public void PerfectBonusGrowsWithTheComboAndAMissResetsIt()
    {
        // Seed 8 gives two perfect landings in a row.
        Game.Launch(8);
        Game.Do("tap");
        Game.Until(() => Game.Mover.perfectCombo == 2);
        // 100, then +100 x 2, then +100 x 3.
        Assert.Equal(600, GDataBank.Instance.perfectScore);
        Assert.Contains("combo2", Engine.soundsStarted);

        // The same seed repeats the course. A swipe after the first perfect spoils the next
        // landing, which drops the combo to 0 and the bonus to its initial value and stops every
        // perfect effect. Play still goes on.
        Game.Launch(8);
        Game.Do("tap");
        Game.Until(() => Game.Mover.perfectCombo == 1);
        Game.Do("swipe 250");
        Game.Until(() => Game.Mover.perfectCombo != 1);
        Assert.Equal(0, Game.Mover.perfectCombo);
        Assert.Equal(GDataBank.Instance.initialPerfectScore, GDataBank.Instance.perfectScore);
        Assert.All(Game.Mover.perfectEffect, e => Assert.False(e.isPlaying));
        Assert.Equal(1, Game.UI.sceneStatus);
    }

    [Fact]
    public void AStrikeScoresTwoHundredAPinAndAPartialOneHundred()
    {
        // Bowl relaunches and runs the commands. On every frame it keeps the previous and the
        // current score until the pin text appears, so after minus before is the amount added in
        // the frame the pins were scored.
        void Bowl(string pinText, int score, bool strike, string bonus, params string[] commands)
        {
            int before = 0, after = 0;
            Game.Launch(1);
            Game.Do(commands);
            Game.Until(() =>
            {
                before = after;
                after = GDataBank.Instance.nowScore;
                return PinText != "";
            });
            Assert.Equal(pinText, PinText);
            Assert.Equal(score, after - before);
            // The strike particles play on a strike and stay off otherwise.
            Assert.All(GCameraController.Instance.strikeParticle, p => Assert.Equal(strike, p.isPlaying));
            // A second later the pin text turns into the bonus line.
            Game.Do("wait 1");
            Assert.Equal(bonus, PinText);
        }
        // 1200 is six pins at 200 each; the partial case below is four pins at 100 each, giving
        // 400.
        Bowl("STRIKE !", 1200, true, "STRIKE BONUS + 1200", "tap");
        // Steered a little aside, the ball drops beside the point of the triangle.
        Bowl("PIN X4", 400, false, "BONUS + 400", "tap", "wait 1.2", "swipe 70");
    }

    [Fact]
    public void BestScoreOnlyRises()
    {
        // The first death in a run with points sets the best score to this run's score.
        Game.Launch(1);
        Game.Do("tap");
        Game.Until(() => Game.LandName == "PlainLand(Clone)");
        Game.Do("swipe 5000");
        Game.Until(() => Game.UI.sceneStatus == 2, 3);
        int best = GDataBank.Instance.BestScore_LOCAL;
        Assert.Equal(GDataBank.Instance.nowScore, best);

        // The second run is steered off 1.2 seconds after the tap and ends with a lower score. The
        // best score stays as it was, both stored and on screen.
        Game.Do("restart", "tap", "wait 1.2", "swipe 5000");
        Game.Until(() => Game.UI.sceneStatus == 2, 10);
        Assert.True(GDataBank.Instance.nowScore < best);
        Assert.Equal(best, GDataBank.Instance.BestScore_LOCAL);
        Assert.Equal("" + best, Game.UI.text_BestScore.text);
    }

    [Fact]
    public void FieldOfViewWidensOnlyWhileFallingFasterThanTwenty()
    {
        Game.Launch(1);
        Game.Do("tap", "wait 0.4");
        // Falling slower than 20 a second after 0.4 seconds leaves the field of view at 80.
        Assert.True(Game.Body.velocity.y > -20);
        Assert.Equal(80f, Camera.main.fieldOfView);
        Game.Until(() => Game.Body.velocity.y < -20, 1);
        Game.Do("wait 0.2");
        float wide = Camera.main.fieldOfView;
        Assert.True(wide > 80);
        Game.Until(() => Game.LandName != "", 2);
        Game.Do("wait 0.5");
        // Half a second after landing, the field of view has narrowed by at least one degree but
        // stays at or above 80.
        Assert.InRange(Camera.main.fieldOfView, 80, wide - 1);
    }

    [Fact]
    public void AScreenWiderThanTheTargetMatchesHeight()
    {
        // A 1080 by 1440 screen has an aspect of 0.75, wider than 0.5625 for 1080 by 1920, so the
        // scaler matches height with 1. The finally block restores the default size for later
        // tests.
        Screen.SetSize(1080, 1440);
        try
        {
            Game.Launch(1);
            Assert.Equal(1, Game.UI.GetComponent<CanvasScaler>().matchWidthOrHeight);
        }
        finally { Screen.SetSize(1080, 1920); }
    }

    [Fact]
    public void TrampolinesBounceAndBoostLandsKick()
    {
        Game.Launch(1);
        Game.Do("tap");
        Game.Until(() => Game.LandName == "TrampolineLand(Clone)");
        Game.Do("wait 0.1");
        // Shortly after landing on a trampoline, the ball moves upward faster than 10 and the
        // bouncy sound has started.
        Assert.True(Game.Body.velocity.y > 10);
        Assert.Contains("bouncySound", Engine.soundsStarted);

        // Seed 3 at stage 3 builds a course that contains a boost land.
        Game.Launch(3, stage: 3);
        Game.Do("tap");
        Game.Until(() => Game.LandName == "BoostLand(Clone)");
        // The speed is measured once the ball is 5 units past the far end of the boost land's
        // collider.
        var boost = Game.Mover.thisLand.GetComponent<BoxCollider>().bounds.max.z;
        Game.Until(() => Game.Ball.transform.position.z > boost + 5);
        // 60 on the land, 20 more from the jump zone and 40 / 10 from its impulse.
        Assert.Equal(84f, Game.Body.velocity.z, 1);
    }

    [Fact]
    public void TheLastLandHoldsTheBall()
    {
        Game.Launch(1);
        Game.Do("tap");
        Game.Until(() => Game.LandName == "LastLand(Clone)");
        Game.Do("wait 0.5");
        // On the last land the velocity is held at (0, -20, 0), compared as a formatted string.
        Assert.Equal(new Vector3(0, -20, 0).ToString(), Game.Body.velocity.ToString());
        Assert.Contains("landingSound", Engine.soundsStarted);
        Assert.True(Game.Mover.landingEffect.isPlaying);
    }

    [Fact]
    public void ABallAgainstALandsSideIsPushedAwayAndOneBehindItSlipsOff()
    {
        Game.Launch(1);
        Game.Do("tap", "wait 1.2");
        // Takes the collider bounds of the land parent's second child.
        var land = GStageMaker.Instance.landParent.GetChild(1).GetComponent<BoxCollider>().bounds;
        // Placed one unit off the land's minus-x side, half a unit below its top, the ball is
        // pushed outward in negative x within two frames and keeps moving forward.
        Game.Ball.transform.position = new Vector3(land.min.x - 1f, land.max.y - 0.5f, land.center.z);
        Game.Body.velocity = Vector3.zero;
        Engine.Frame();
        Engine.Frame();
        Assert.True(Game.Body.velocity.x < 0 && Game.Body.velocity.z > 0);

        // Placed half a unit above the top but just before the near z edge, the ball gets velocity
        // (0, -40, 20) within a single frame.
        Game.Ball.transform.position = new Vector3(land.center.x, land.max.y + 0.5f, land.min.z - 0.5f);
        Game.Body.velocity = Vector3.zero;
        Engine.Frame();
        Assert.Equal(new Vector3(0, -40, 20).ToString(), Game.Body.velocity.ToString());
    }

    [Fact]
    public void AFallPastEveryFallZoneEndsTheRunFarBelowTheCourse()
    {
        // Thrown by a trampoline over the platform after it and the fall zones.
        Game.Launch(5, stage: 4);
        Game.Do("tap");
        // The run may take up to 100 seconds to end. The ball finishes more than 59 units below
        // the last land, with normal camera follow switched off.
        Game.Until(() => Game.UI.sceneStatus == 2, 100);
        Assert.True(Game.Ball.transform.position.y < GStageMaker.Instance.nowLastLand.transform.position.y - 59);
        Assert.False(GCameraController.Instance.normalCamerafollow);
        Assert.Contains("dieSound", Engine.soundsStarted);
    }

    [Fact]
    public void TheBoosterSpriteKicksOnceWithItsSound()
    {
        Game.Launch(2);
        Game.Do("tap");
        Game.Until(() => Game.Mover.isBoosting);
        // One frame after boosting starts, the boosting sound has played and the ball rises faster
        // than 5. A Booster sprite is disabled, and boosting is over 0.3 seconds later.
        Engine.Frame();
        Assert.Contains("boostingSound", Engine.soundsStarted);
        Assert.True(Game.Body.velocity.y > 5);
        Assert.Contains(Engine.ActiveComponents<SpriteRenderer>(), s => s.gameObject.name == "Booster(Clone)" && !s.enabled);
        Game.Do("wait 0.3");
        Assert.False(Game.Mover.isBoosting);
    }

    [Fact]
    public void PlatformsSwayFromStageSevenOnly()
    {
        float Sway(int stage)
        {
            Game.Launch(1, stage);
            // Sway records the x of every land flagged with warigariEnable and returns the largest
            // shift after one second. At stage 6 nothing moves; at stage 16 some land moves more
            // than half a unit.
            var lands = Engine.ActiveComponents<LandInformation>().Where(l => l.warigariEnable).ToList();
            var before = lands.Select(l => l.transform.position.x).ToList();
            Game.Do("wait 1");
            return lands.Select((l, i) => System.Math.Abs(l.transform.position.x - before[i])).Max();
        }
        Assert.Equal(0f, Sway(6));
        Assert.True(Sway(16) > 0.5f);
    }

    [Fact]
    public void PinsFallWithExtraGravity()
    {
        Game.Launch(1);
        Game.Do("wait 1");
        var pin = GameObject.FindGameObjectWithTag("PinParent").transform.GetChild(0);
        // Lifting the first pin 3 units lets it fall freely for one frame.
        pin.position = pin.position + new Vector3(0, 3, 0);
        Engine.Frame();
        // After one step its vertical speed is (9.81 + 19.6) × deltaTime downward, that is normal
        // gravity plus an extra 19.6, checked to three decimals.
        Assert.Equal(-(9.81f + 19.6f) * Time.deltaTime, pin.GetComponent<Rigidbody>().velocity.y, 3);
    }
}
