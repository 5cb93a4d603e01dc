using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The loop mode's jobs, each tried from the start of the host program on a save with a boss finished:
/// the menu's mode switch, then the loop button; then the rules they rest on.
/// </summary>
public class LoopJobsTests
{
    const string ToLoop = "wait 1;click zoomIn;click changeDLCBtn;wait 1;click dlcBtn;wait 3.5;";
    const string Swipe = "down axisButton;up axisButton 0 200;";
    const string Records = HostRun.Returning + "i .dlcBestScore 10\ni .dlcLastScore 5\n";

    static int Num(string show, string pattern)
    {
        return int.Parse(Regex.Match(show, pattern).Groups[1].Value);
    }

    static float PlayerY(string show)
    {
        return float.Parse(Regex.Match(show, @"player pos=\([-\d.]+,([-\d.]+)\)").Groups[1].Value, CultureInfo.InvariantCulture);
    }

    static float[] At(string show, string pattern)
    {
        return Regex.Match(show, pattern).Groups.Cast<Group>().Skip(1).Select(g => float.Parse(g.Value, CultureInfo.InvariantCulture)).ToArray();
    }

    static float[] BossAt(string show)
    {
        return At(show, @"enemy MiniGame_Boss .* at \(([-\d.]+),([-\d.]+)\)");
    }

    // From the boss to the middle of the heads (the player's pos), which is at most half the chain from either head.
    static float BossToPlayer(string show)
    {
        float[] b = BossAt(show), p = At(show, @"player pos=\(([-\d.]+),([-\d.]+)\)");
        return MathF.Sqrt((b[0] - p[0]) * (b[0] - p[0]) + (b[1] - p[1]) * (b[1] - p[1]));
    }

    [Fact]
    public void ALoopRunPicksSegmentsByDistanceShowsTheLoopHudAndCountsDistanceOnTheBoardsAxis()
    {
        HostRun run = HostRun.Start(ToLoop + "show;" + Swipe + "wait 13;show", HostRun.Returning);
        Assert.Matches("distanceLabel \"\\d+m\"", run.Show(0));
        Assert.Contains("DLCEnergyPanel [DLCEnergyPanel]", run.Show(0));
        Assert.DoesNotContain("FoodPanel", run.Show(0));
        Assert.DoesNotContain("HeartPanel", run.Show(0));
        Assert.Contains("Sequence Index 2\nPart Loop_Side", run.Out);
        // Up the climbs (y), then along the side stretch (x): the distance outgrows the height.
        Assert.Contains("Loop_Side*", run.Show(1));
        Assert.True(Num(run.Show(1), "distanceLabel \"(\\d+)m\"") > PlayerY(run.Show(1)) + 10);
        Assert.True(run.Saved(".playerVisitIndex", 3));
        Assert.Equal("", run.Err);
    }

    [Fact]
    public void FoodFillsTheChargesTheSkateButtonRidesTheBoardAlongThePathsAndTheSwipeTutorialEnds()
    {
        HostRun run = HostRun.Start(ToLoop + "show;click skateBtn;wait 0.1;show;wait 3;show;wait 14;show", HostRun.Returning);
        Assert.Contains("DLC Eat Heart", run.Out);
        Assert.Contains("score=72", run.Show(0));
        Assert.Contains("TutorialPanel [TutorialPanel]", run.Show(0));
        // Two charges (30, 30+40): a ride costs the second grade's 40.
        Assert.Contains("score=32", run.Show(1));
        Assert.DoesNotContain("TutorialPanel", run.Show(1));
        Assert.Contains("[Analytics] use_skate", run.Out);
        Assert.Contains("PostEvent Play_Skate_Start", run.Out);
        Assert.Contains("hold=trackA:Skate", run.Show(2));
        Assert.Contains("size=18", run.Show(2));
        Assert.True(PlayerY(run.Show(2)) > 10);
        Assert.Contains("PostEvent Play_Skate_End", run.Out);
        Assert.Contains("size=12", run.Show(3));
        Assert.Contains(".tutorialOnSwipe\t1", run.Prefs);
    }

    [Fact]
    public void TheBossClosesInWhileThePlayerIsSlowRushesAtTheLastStageAndARideDrivesItBack()
    {
        HostRun slow = HostRun.Start(ToLoop + "show;wait 2;show;" + string.Concat(Enumerable.Repeat("wait 0.25;show;", 32)), HostRun.Returning);
        int far = Num(slow.Show(0), "label \"(\\d+)m\"");
        Assert.True(Num(slow.Show(1), "label \"(\\d+)m\"") < far);
        Assert.Contains("bossB [image]", slow.Show(0));
        // The boss comes up from below the view and closes in on the heads; it hurts when it touches one
        // (under 3.5: its 1.2 and a head's 0.5, half the chain's 1.4, a show's step).
        int hurt = slow.Out.IndexOf("Hurt From MiniGame_Boss");
        Assert.True(hurt > 0);
        string[] chase = slow.Out.Substring(0, hurt).Split("> show\n").Where(b => b.Contains("enemy MiniGame_Boss")).ToArray();
        Assert.True(chase.Length > 8);
        float[] view = At(chase[0], @"camera pos=\([-\d.]+,([-\d.]+)\) size=([\d.]+)");
        Assert.True(BossAt(chase[0])[1] < view[0] - view[1]);
        Assert.True(BossToPlayer(chase[0]) > 12);
        for (int i = 1; i < chase.Length; i++) Assert.True(BossToPlayer(chase[i]) < BossToPlayer(chase[i - 1]));
        Assert.True(BossToPlayer(chase[^1]) < 3.5f);
        // The run ends there: the cave marks the middle of the heads where they were caught.
        float[] cave = At(slow.Out.Substring(hurt), @"cave at \(([-\d.]+),([-\d.]+)\)"), caught = At(chase[^1], @"player pos=\(([-\d.]+),([-\d.]+)\)");
        Assert.True(MathF.Abs(cave[0] - caught[0]) + MathF.Abs(cave[1] - caught[1]) < 0.5f);

        HostRun ride = HostRun.Start(ToLoop + Swipe + "wait 8;show", HostRun.Returning);
        Assert.Contains("Change Boss to Low Speed", ride.Out);
        Assert.Contains("label \"???\"", ride.Show(0));
        Assert.DoesNotContain("Hurt From MiniGame_Boss", ride.Out);
    }

    [Fact]
    public void PassingTheBestScoreBreaksTheRecordLineOnceAndShowsTheNewRecordBanner()
    {
        HostRun run = HostRun.Start(ToLoop + Swipe + "wait 3;show;wait 5;show", Records);
        Assert.Contains("newRecordBanner \"你刷新了最佳纪录！\"", run.Show(0));
        Assert.DoesNotContain("DLCBestScore", run.Show(1));
        Assert.Single(Regex.Matches(run.Out, "DLCBestScore \\[DLCBestScore\\]"));
    }

    [Fact]
    public void GameOverInTheLoopShowsTheBestBarThenTheCompleteScreenAndExitSavesTheScores()
    {
        HostRun run = HostRun.Start(ToLoop + "wait 14;show;click tapButton;wait 1;show;click exitBtn;wait 2;show", HostRun.Returning);
        Assert.Contains("Hurt From MiniGame_Boss", run.Out);
        Assert.Contains("DLCGameOver [DLCGameOver]", run.Show(0));
        Assert.Contains("continueBtn [button]", run.Show(1));
        Assert.Matches("scoreValue \"\\d+\"", run.Show(1));
        Assert.Contains("LaunchPanel [LaunchPanel]", run.Show(2));
        Assert.Contains(".dlcLastScore", run.Prefs);
        Assert.True(run.Saved(".playerVisitIndex", 3));

        // The banner's intro gives way to its idle loop; Continue closes the screen before the next run.
        HostRun again = HostRun.Start(ToLoop + "wait 14;click tapButton;wait 2.5;show;click continueBtn", HostRun.Returning);
        Assert.Contains("banner [idle]", again.Show(0));
        Assert.Contains("> click continueBtn\n[Wwise] PostEvent Play_UI_Shop_Close", again.Out);
    }

    [Fact]
    public void AStoryBoardRidesUpWhenGrippedAndTheLoopBoardKnocksCratesAway()
    {
        HostRun story = HostRun.Start("wait 1;click zoomIn;click continueBtn;wait 2.5;click axisButton;wait 0.3;show;wait 3;show;wait 2;click axisButton;wait 0.5;show",
            HostRun.Returning, "Start,Start,Start,Skate,SkateMonkeys,Start");
        Assert.Contains("hold=trackB:Skate", story.Show(0));
        Assert.Contains("Achievement SlipOnSkate", story.Out);
        Assert.True(PlayerY(story.Show(1)) > PlayerY(story.Show(0)) + 8);
        Assert.Contains("SkateMonkeys", story.Show(1));
        // The board (one without a particle object) hands the player back at the end of the ride: a tap grips again.
        Assert.Contains("hold=trackA:Moss", story.Show(2));

        HostRun loop = HostRun.Start(ToLoop + "click skateBtn;wait 8", HostRun.Returning);
        Assert.Equal(3, Regex.Matches(loop.Out, "PostEvent Play_PA_Enemy_Undead").Count);
    }

    [Fact]
    public void TheBestScoreRisesOnlyWhenBeatenAndTheLastScoreIsAlwaysKept()
    {
        HostRun beaten = HostRun.Start(ToLoop + "wait 14", HostRun.Returning + "i .dlcBestScore 1\ni .dlcLastScore 0\n");
        HostRun kept = HostRun.Start(ToLoop + "wait 14", Records);
        int best = Num(beaten.Prefs, "\\.dlcBestScore\t(\\d+)");
        Assert.True(best > 1);
        Assert.True(beaten.Saved(".dlcLastScore", best));
        Assert.True(kept.Saved(".dlcBestScore", 10));
        Assert.True(kept.Saved(".dlcLastScore", best));
    }
}
