using Xunit;

/// <summary>
/// The loop mode's jobs (issue 10), each tried from the start of the host program on a save with a boss finished:
/// the menu's mode switch, then the loop button.
/// </summary>
public class LoopJobsTests
{
    const string ToLoop = "wait 1;click zoomIn;click changeDLCBtn;wait 1;click dlcBtn;";

    [Fact]
    public void GameOverInTheLoopShowsTheBestBarThenTheCompleteScreenAndExitSavesTheScores()
    {
        HostRun run = HostRun.Start(ToLoop + "wait 18;show;click tapButton;wait 1;show;click exitBtn;wait 2;show", HostRun.Returning);
        Assert.Contains("Hurt From MiniGame_Boss", run.Out);
        Assert.Contains("DLCGameOver [DLCGameOver]", run.Show(0));
        Assert.Contains("continueBtn [button]", run.Show(1));
        Assert.Matches("scoreValue \"\\d+\"", run.Show(1));
        Assert.Contains("LaunchPanel [LaunchPanel]", run.Show(2));
        Assert.Contains(".dlcLastScore", run.Prefs);
        Assert.True(run.Saved(".playerVisitIndex", 3));
    }
}
