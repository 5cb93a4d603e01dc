/*
 * Drives whole play sessions through HostRun with scripted clicks, waits and show commands, then
 * reads the snapshots, the log and the saved prefs each run leaves; the last three facts build
 * SequenceData, ProcedureSegmentCreator and PlayerRecord directly. Each HostRun.Start gets a
 * script, an optional prefs text and the comma-separated segment names to play, and Show(i) is
 * read as the i-th snapshot in script order. Later runs reuse an earlier run's Prefs with its tabs
 * turned into spaces, so continuing a saved game is checked by chaining runs.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// A story run's jobs, each tried from the start of the host program as a new player would (menu, Start,
/// the privacy answers, the comic), GAME_SEQUENCE naming the segments played; then the rules they rest on.
/// </summary>
public class StoryJobsTests
{
    /// <summary>
    /// Ends with wait 3; the tutorial test swaps that for wait 0.5 to catch the screen before its
    /// panel appears.
    /// </summary>
    const string NewPlayer = "wait 1;click zoomIn;click startBtn;click thirdBtn;click confirmBtn;click confirmBtn;click startBtn;"
        + "click tapButton;click tapButton;click tapButton;click tapButton;wait 3;";
    /// <summary>
    /// The returning player's route: the menu's Continue button instead of the first-run steps.
    /// </summary>
    const string Continue = "wait 1;click zoomIn;click continueBtn;";
    const string Tap = "click axisButton;";
    // Taps as the swinging head comes round to the top: the player walks up the level.
    const string WalkUp = "click axisButton;wait 1.6667;click axisButton;wait 2.2833;click axisButton;wait 1.45;click axisButton;"
        + "wait 1.5167;click axisButton;wait 1.5333;click axisButton;wait 1.6;click axisButton;";

    /// <summary>
    /// Builds n taps, each followed by gap; Taps(3) gives three tap-and-wait-0.1 pairs, and Taps(0)
    /// gives an empty piece of script.
    /// </summary>
    static string Taps(int n, string gap = "wait 0.1;")
    {
        string s = "";
        for (int i = 0; i < n; i++) s += Tap + gap;
        return s;
    }

    /// <summary>
    /// Escapes part so text like [Wwise] or a leading pair of spaces is matched literally;
    /// Regex.Matches counts hits that do not overlap.
    /// </summary>
    static int Count(string text, string part)
    {
        return Regex.Matches(text, Regex.Escape(part)).Count;
    }

    static string Player(string show)
    {
        // The dot does not cross a newline, so this is the single player line of a snapshot, or
        // empty when there is none, which lets two snapshots' player states be compared whole.
        return Regex.Match(show, "  player .*").Value;
    }

    [Fact]
    public void LoadingStreamsTheSequencesSegmentsEndToEndAndPlacesThePlayer()
    {
        // Segments 0 to 2 are loaded at visit 0; after walking up, segment 0 is gone, segment 3
        // has streamed in and visit is 2, with nothing written to the error stream.
        HostRun run = HostRun.Start(NewPlayer + "show;" + WalkUp + "wait 1;show", null, "Food,Start,Start,Start");
        Assert.Contains("LoadingPanel [LoadingPanel]", run.Show(0));
        Assert.Contains("level 0:Food* 1:Start 2:Start visit=0", run.Show(0));
        Assert.Contains("Player Spawn At (0.0, 0.0)", run.Out);
        Assert.Contains("[Wwise] SetSwitch Map_List Flame", run.Out);
        Assert.DoesNotContain("LoadingPanel", run.Show(1));
        Assert.Contains("level 1:Start 2:Start 3:Start", run.Show(1));
        Assert.Contains("visit=2", run.Show(1));
        Assert.Equal("", run.Err);
    }

    [Fact]
    public void ATapGripsWithTheSwingingHeadCombosSpeedUpAndNothingToGripIsAMiss()
    {
        // The first tap grips at grade 1; the tap 1.2 seconds later finds nothing to hold and
        // plays the miss; three quick taps then reach grade 3.
        HostRun run = HostRun.Start(NewPlayer + Tap + "show;wait 1.2;" + Tap + "wait 0.4;show;wait 2.3;" + Taps(3) + "wait 1;show", null, "Grip");
        Assert.Contains("grade=1 hold=trackB:Moss", run.Show(0));
        Assert.Contains("[Wwise] PostEvent Play_Miss", run.Out);
        Assert.Contains("effects FootPrintx2 Ban", run.Show(1));
        Assert.Contains("Play Anim jong", run.Out);
        Assert.Contains("grade=3 hold=trackA:Moss", run.Show(2));
        // Parsed with the invariant culture so the snapshot's decimal point reads the same under
        // any machine locale; the combo must raise the camera size by more than one unit.
        float size(string show) => float.Parse(Regex.Match(show, @"camera pos=\S+ size=([\d.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        Assert.True(size(run.Show(2)) > size(run.Show(1)) + 1);
    }

    [Fact]
    public void GripsCostEnergyItComesBackTheTiredWarnsAndAnUnaffordableTapExhausts()
    {
        // One tap leaves 52 energy, five leave the player tired, eleven exhaust it; a second later
        // energy is 0, and two seconds after that it is full again and the run animation plays.
        HostRun run = HostRun.Start(NewPlayer + Tap + "show;" + Taps(4) + "show;" + Taps(6) + "show;wait 1;show;wait 2;show", null, "Start");
        Assert.Contains("energy=52/100", Player(run.Show(0)));
        Assert.Contains("tired [image]", run.Show(1));
        Assert.Contains("exhausted", Player(run.Show(2)));
        Assert.Contains("energy=0/100", Player(run.Show(3)));
        Assert.Contains("exhaustIcon [image]", run.Show(3));
        Assert.Contains("Play Anim exhaust", run.Out);
        Assert.Contains("energy=100/100", Player(run.Show(4)));
        Assert.DoesNotContain("exhausted", run.Show(4));
        Assert.Contains("Play Anim run", run.Out.Substring(run.Out.LastIndexOf("> wait 2")));
    }

    [Fact]
    public void FoodScoresOneOrFiveForTheHeadsOwnAGroupPaysABonusAndDroppedFlyingAndMagnetFoodIsEaten()
    {
        // A Food run scores 19 in all, shown in both the player line and the food label; the
        // Treats run starts at 6 and gains 2 after a tap, with the BreakBrick achievement logged.
        HostRun food = HostRun.Start(NewPlayer + "show;wait 1;show", null, "Food");
        Assert.Contains("[Wwise] PostEvent Play_Eat_Favourite", food.Out);
        Assert.Contains("effects food+1x3 Great_en", food.Show(0));
        Assert.Contains("score=19 ", food.Show(1));
        Assert.Contains("foodLabel \"x19\"", food.Show(1));

        HostRun treats = HostRun.Start(NewPlayer + "show;" + Tap + "wait 2;show", null, "Treats");
        Assert.Contains("score=6 ", treats.Show(0));
        Assert.Contains("Achievement BreakBrick", treats.Out);
        Assert.Contains("score=8 ", treats.Show(1));
    }

    [Fact]
    public void PickupsHealOrPayFiftyRefillTheHeartsAndMakeThePlayerInvincibleAndGiant()
    {
        HostRun run = HostRun.Start(NewPlayer + "show", null, "Pickups");
        Assert.Contains("[Wwise] PostEvent Play_Recover_Full", run.Out);
        // Three life entries in the snapshot mean the hearts were redrawn full, matching hp=3/3
        // and the 50 points.
        Assert.Equal(3, Count(run.Show(), "  life"));
        Assert.Contains("hp=3/3 energy=100/100 score=50 grade=3", run.Show());
        Assert.Contains("invulnerable boost giant", run.Show());
        Assert.Contains("fullBar [image]", run.Show());
        Assert.Contains("[Wwise] PostEvent Play_Bigger", run.Out);
    }

    [Fact]
    public void AHitCostsAHeartWithAFlashAndAShortShieldTheLastOneEndsTheRunAtTheLastRecord()
    {
        // The second tap comes 0.5 seconds after the first hit, inside the shield, so hp stays 2;
        // each later tap waits 2 seconds and costs a heart.
        HostRun run = HostRun.Start(NewPlayer + Tap + "show;wait 0.5;" + Tap + "show;wait 2;" + Tap + "show;wait 2;" + Tap
            + "wait 1.2;show;wait 4;show", null, "Thorns");
        Assert.Contains("hp=2/3", Player(run.Show(0)));
        Assert.Contains("HurtPanel [HurtPanel]", run.Show(0));
        Assert.Contains("invulnerable", Player(run.Show(0)));
        Assert.Contains("hp=2/3", Player(run.Show(1)));
        Assert.Contains("hp=1/3", Player(run.Show(2)));
        Assert.Contains("GameOverPanel [GameOverPanel]", run.Show(3));
        Assert.Contains("hp=0/3 energy=50/100 score=0", run.Show(3));
        Assert.Contains("[Wwise] SetSwitch Map_List Death", run.Out);
        // After game over the run reloads from the last record with 1 heart back, and a second
        // game_start is logged.
        Assert.Contains("LoadingPanel", run.Show(4));
        Assert.Contains("hp=1/3", Player(run.Show(4)));
        Assert.Equal(2, Count(run.Out, "[Analytics] game_start"));
    }

    [Fact]
    public void PauseStopsTimeContinueResumesRestartReloadsAndExitSavesToTheMenu()
    {
        // While paused, the player line is the same before and after a second's wait; after
        // Continue it changes, and Restart and Exit each ask for confirmation first.
        HostRun run = HostRun.Start(NewPlayer + Tap + "wait 0.5;click pauseButton;show;wait 1;show;click continueBtn;wait 0.5;show;"
            + "click pauseButton;click restartBtn;show;click confirmBtn;wait 1;show;" + Tap + "click pauseButton;click exitBtn;show;"
            + "click confirmBtn;wait 1;show", null, "Food");
        Assert.Contains("timeScale=0.00", run.Show(0));
        Assert.Contains("continueBtn [button] \"Continue\"", run.Show(0));
        Assert.Equal(Player(run.Show(0)), Player(run.Show(1)));
        Assert.DoesNotContain("PausePanel", run.Show(2));
        Assert.NotEqual(Player(run.Show(1)), Player(run.Show(2)));
        Assert.Contains("textLabel \"Restart from the last camp?\"", run.Show(3));
        Assert.Contains("LoadingPanel", run.Show(4));
        Assert.Contains("textLabel \"Exit to the menu? Your progress is kept at the last camp.\"", run.Show(5));
        Assert.Contains("LaunchPanel [LaunchPanel]", run.Show(6));
        // Prefs lists each key and its value separated by a tab; a playTime starting with a
        // nonzero digit shows that play time was saved on exit.
        Assert.Matches(@"\.playTime\t[1-9]", run.Prefs);
    }

    [Fact]
    public void TheFirstRunsTutorialWaitsForATapShowsTheMoveHintAndEndsAfterFiveMore()
    {
        HostRun run = HostRun.Start(NewPlayer.Replace("wait 3;", "wait 0.5;") + "show;wait 1;show;" + Tap + "show;" + Taps(5, "wait 0.3;")
            + "wait 0.5;show", null, "Start");
        Assert.Contains("tips \"Tap anywhere to start\"", run.Show(0));
        Assert.DoesNotContain("TutorialPanel", run.Show(0));
        Assert.Contains("TutorialPanel [TutorialPanel]", run.Show(1));
        Assert.DoesNotContain("LoadingPanel", run.Show(2));
        Assert.Contains("label \"Tap the screen to switch which head holds on\"", run.Show(2));
        Assert.DoesNotContain("HintPanel", run.Show(3));
        Assert.True(run.Saved(".tutorialDone", 1));

        // Prefs goes back in with its tabs turned to spaces, as every chained run here does; with
        // tutorialDone saved, the start hint never appears.
        HostRun again = HostRun.Start(Continue + "show", run.Prefs.Replace('\t', ' '), "Start");
        Assert.DoesNotContain("Tap anywhere to start", again.Out);
    }

    [Fact]
    public void QuittingSavesTheRunAndTheNextStartContinuesWhereItWas()
    {
        HostRun run = HostRun.Start(NewPlayer + WalkUp + "wait 1;show", null, "Food,Start,Start,Start");
        Assert.Contains("score=19 ", run.Show());
        Assert.True(run.Saved(".playerVisitIndex", 2) && run.Saved(".score", 19) && run.Saved(".tutorialDone", 1));

        // The chained run shows Continue on the menu, respawns at (0, 4) instead of (0, 0), and
        // keeps score 19 and visit 2.
        HostRun next = HostRun.Start("wait 1;click zoomIn;show;click continueBtn;wait 1;show", run.Prefs.Replace('\t', ' '), "Food,Start,Start,Start");
        Assert.Contains("continueBtn [button] \"Continue\"", next.Show(0));
        Assert.Contains("Player Spawn At (0.0, 4.0)", next.Out);
        Assert.Contains("score=19 ", next.Show(1));
        Assert.Contains("level 1:Start 2:Start* 3:Start visit=2", next.Show(1));

        // HostRun.Returning is a ready-made saved game; the check is that a Bare segment in the
        // window loads with an empty error stream.
        HostRun bare = HostRun.Start(Continue + "wait 1;show", HostRun.Returning, "Start,Start,Bare,Start,Start");
        Assert.Contains("level 2:Bare 3:Start* 4:Start visit=3", bare.Show());
        Assert.Equal("", bare.Err);
    }

    // The rules beneath.

    [Fact]
    public void TheSequenceDataNamesTheSegmentsInOrderTagsCampsAndBossesAndDrawsByWeight()
    {
        var data = new GameObject("sequence").AddComponent<SequenceData>();
        data.sequence = new List<ProcedureSegmentParts>();
        ProcedureSegmentParts Parts(string chapter, params (string name, int weight)[] parts)
        {
            var p = new GameObject(chapter).AddComponent<ProcedureSegmentParts>();
            p.chaperName = chapter;
            foreach (var part in parts) p.AddPart(part.name, part.weight);
            data.sequence.Add(p);
            return p;
        }
        Parts("A", ("Start", 100));
        Parts("A", ("Rare", 0), ("Common", 5));
        Parts("A", ("One", 1), ("Two", 1)).runAsSequence = true;
        Parts("A", ("Camp", 100)).segments[0].includeCamp = true;
        Parts("B", ("Lair", 100)).segments[0].includeBoss = true;
        var creator = new ProcedureSegmentCreator();
        creator.SetSequenceList(new List<GameObject> { data.gameObject });
        // Rare's weight of 0 is never drawn, so Common fills that slot; runAsSequence yields One
        // then Two; the camp part raises chapter A's display number to A-1, and chapter B starts
        // again at B-0.
        creator.ExtentSequenceBy(100);

        Assert.Equal(new[] { "Start", "Common", "One", "Two", "Camp", "Lair" }, creator.generated);
        Assert.Equal(new[] { 1, 0, 0, 0, 0, 2, 3, 4 }, creator.specials);
        Assert.Equal(new[] { "A-0", "A-0", "A-0", "A-0", "A-1", "B-0" }, creator.displayName);
        // Selecting from index 4 hands out Camp and Lair, then null once the six names are used
        // up, leaving the index at 6.
        creator.SetGeneratedIndex(4);
        Assert.Equal("Camp", creator.Select());
        Assert.Equal("Lair", creator.Select());
        Assert.Null(creator.Select());
        Assert.Equal(6, creator.GetGeneratedIndex());
    }

    [Fact]
    public void EachComboRaisesTheSpeedGradeToTheTopAndAFasterGripCostsLessEnergy()
    {
        HostRun run = HostRun.Start(NewPlayer + "show;" + Tap + "show;" + Tap + "show;" + Tap + "show;" + Tap + "show;" + Tap + "show", null, "Start");
        // The grade rises by one per tap and stops at 3.
        string[] grades = { "0", "1", "2", "3", "3", "3" };
        // Costs 10, 9, 7, 5 and 5 (less 5 times the speed fraction), with a point of energy back on the way.
        int[] energy = { 62, 52, 43, 37, 32, 27 };
        for (int i = 0; i < 6; i++)
            Assert.Contains("energy=" + energy[i] + "/100 score=0 grade=" + grades[i] + " ", run.Show(i));
    }

    [Fact]
    public void AnInvincibleStarTakesTheNextHitInsteadOfAHeartAndLeavesASecondsShield()
    {
        // The first snapshot already holds the star's boost; a hit spends it instead of a heart,
        // the tap 0.5 s later is still shielded, and the tap 1.2 s after the hit costs a heart,
        // logged as the only player_hurt.
        HostRun run = HostRun.Start(NewPlayer + "show;" + Tap + "show;wait 0.5;" + Tap + "show;wait 0.7;" + Tap + "show", null, "Brambles");
        Assert.Contains("hp=3/3 energy=100/100 score=1 grade=0 hold=trackA invulnerable boost", run.Show(0));
        Assert.Contains("hp=3/3", Player(run.Show(1)));
        Assert.DoesNotContain("boost", Player(run.Show(1)));
        Assert.Contains("invulnerable", Player(run.Show(1)));
        Assert.Contains("hp=3/3", Player(run.Show(2)));
        Assert.Contains("hp=2/3", Player(run.Show(3)));
        Assert.Equal(1, Count(run.Out, "[Analytics] player_hurt"));
    }

    [Fact]
    public void ThePlayerRecordKeepsTheFirstRecordOfASegmentAndSavesAndLoadsThemAll()
    {
        var record = new GameObject("record").AddComponent<PlayerRecord>();
        // 12.345 seconds is stored as 1234 and 3 as 300; the second record for segment 1 is
        // dropped, so the saved text keeps 20 and 56.
        record.AddRecord(1, 20, 12.345f, 56);
        record.AddRecord(1, 99, 1f, 99);
        record.AddRecord(4, 7, 3f, 10);
        Assert.Equal("1:1234,20,56|4:300,7,10", GameStatus.GetInstance().playerRecodData);

        record.Reset();
        record.Load();
        // Totals add the records up to the given segment: score 56 through segment 3, 56 + 10 = 66
        // through segment 4, and food 20 + 7 = 27 through segment 9.
        Assert.Equal(56, record.GetTotalScore(3));
        Assert.Equal(66, record.GetTotalScore(4));
        Assert.Equal(27, record.GetTotalFoodScore(9));
        // After the static Clear, Load no longer finds a record for segment 1.
        PlayerRecord.Clear();
        record.Load();
        Assert.Null(record.GetRecord(1));
    }
}
