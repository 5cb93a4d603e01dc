/*
 * Drives the host program through typed scripts that continue a saved run at a camp, the first
 * lair or the captive, then checks what it logs, shows and saves. The later facts call the shop,
 * achievement and segment classes directly. Each HostRun.Start takes a script of
 * semicolon-separated steps and a PlayerPrefs text built by Save. Out, Prefs, Show and Saved are
 * read afterwards, with Show(i) checked against the i-th show step of the script. Where a check
 * needs the menu afterwards, a second HostRun is started on the first run's Prefs, so the save is
 * the only thing carried over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The camps' jobs, each run from the start of the host program in the default story (four chapters, each
/// ending at a camp and a boss's lair, the captive last) with a save that continues the run at the first camp, the first
/// lair or the captive; then the rules they rest on.
/// </summary>
public class CampsJobsTests
{
    /// <summary>
    /// These go into .playerVisitIndex, and they are also the Part that the analytics lines and
    /// .playerReachedPart must report back (Part=6, Part=20).
    /// </summary>
    const int FirstCamp = 6, FirstLair = 7, Captive = 20;
    /// <summary>
    /// Waits for the menu, zooms in and presses continue. Every camp script starts with these
    /// steps.
    /// </summary>
    const string Continue = "wait 1;click zoomIn;click continueBtn;";
    /// <summary>
    /// Six axisButton presses 0.4 s apart. After a 3 s wait, these saves need that many to break
    /// the cage or finish the lair.
    /// </summary>
    const string Strike = "click axisButton;wait 0.4;click axisButton;wait 0.4;click axisButton;wait 0.4;"
        + "click axisButton;wait 0.4;click axisButton;wait 0.4;click axisButton;wait 0.4;";

    /// <summary>
    /// Every save sets .tutorialDone, .agreePrivacy and .tutorialOnAttack to 1 along with the
    /// visit. The text in more is appended after them as further lines, each a type letter (i, s or
    /// f in these tests), a key and a value, ended by a newline.
    /// </summary>
    static string Save(int visit, string more = "")
    {
        return "i .tutorialDone 1\ni .agreePrivacy 1\ni .tutorialOnAttack 1\ni .playerVisitIndex " + visit + "\n" + more;
    }

    /// <summary>
    /// Escapes part so that brackets in texts such as "[image]" match literally. The matches
    /// counted don't overlap.
    /// </summary>
    static int Count(string text, string part)
    {
        return Regex.Matches(text, Regex.Escape(part)).Count;
    }

    [Fact]
    public void ReachingACampDropsTheFlagRecordsTheRunAndShowsTheProgress()
    {
        // Waits 2.5 s after continuing and then another 1.5 s, so the first snapshot shows the
        // flag effect and the second the progress screen.
        HostRun run = HostRun.Start(Continue + "wait 2.5;show;wait 1.5;show", Save(FirstCamp, "i .score 200\ni .playerSavedFood 50\n"));
        Assert.Contains("[Wwise] PostEvent Play_Camp_Fire", run.Out);
        Assert.Contains("[Wwise] SetSwitch Map_List Success", run.Out);
        Assert.Contains("effects FlagFade", run.Show(0));
        Assert.Contains("[Analytics] enter_camp Type=camp Food=150 Part=6", run.Out);
        Assert.Contains("progressLabel \"28%\"", run.Show(1));
        Assert.Equal(4, Count(run.Show(1), "unfinished [image]"));
        // The leading space keeps "unfinished [image]" from counting, because there an n comes
        // before finished. So none of the markers is finished yet.
        Assert.Equal(0, Count(run.Show(1), " finished [image]"));
        Assert.DoesNotContain("InputButton", run.Show(1));
        // The record is URL-escaped, %3A being ':' and %2C ','. It reads part 6, the time in
        // hundredths, food 150 and the score, and the score's digits are captured for the
        // best-score check.
        Match record = Regex.Match(run.Prefs, "playerRecodData\t6%3A\\d+%2C150%2C(\\d+)\n");
        Assert.True(record.Success);
        Assert.True(run.Saved(".bestScore", record.Groups[1].Value) && run.Saved(".playerReachedPart", 6));
    }

    [Fact]
    public void LeavingTheProgressScreenPlaysTheTransitionsAndTheGoBannerAndReturnsControl()
    {
        // Snapshots are taken after leaving the progress screen, on the complete panel, after
        // continue and a 7 s wait, and after two axis presses.
        HostRun run = HostRun.Start(Continue + "wait 4.5;click progressTap;wait 1;show;wait 1.5;show;click continueBtn;wait 7;show;"
            + "click axisButton;wait 0.4;click axisButton;wait 0.5;show", Save(FirstCamp, "i .score 200\ni .playerSavedFood 50\n"));
        Assert.DoesNotContain("CompletePanel", run.Show(0));
        Assert.DoesNotContain("ProgressPanel", run.Show(0));
        Assert.Contains("CompletePanel [CompletePanel]", run.Show(1));
        Assert.Contains("foodValue \"150\"", run.Show(1));
        Assert.Contains("continueBtn [button] \"Continue\"", run.Show(1));
        Assert.Equal(2, Count(run.Out, "[Analytics] game_start Type=startGame Part=6"));
        Assert.Contains("GoPanel [GoPanel]", run.Show(2));
        Assert.Contains("mapName \"2-1\"", run.Show(2));
        Assert.Contains("axisButton [button]", run.Show(2));
        Assert.Contains("ShopPanel [ShopPanel]", run.Show(3));
        Assert.Contains("[Wwise] PostEvent Play_PA_Ground", run.Out);
    }

    [Fact]
    public void TheShopSellsThePowerUpsAtTheirCostAndABuyUpgradesThePlayerAndIsSaved()
    {
        HostRun run = HostRun.Start(Continue + "wait 4;show;wait 1;click progressTap;wait 2.5;click shopBtn;show;"
            + "click shopItem(Clone)/buyBtn;show;click shopItem(Clone)/buyBtn;click close;show", Save(FirstCamp, "i .score 100\ni .maxHp 3\n"));
        Assert.Contains("StoreHint [image]", run.Show(0));
        Assert.Contains("GoPanel [GoPanel]", run.Show(0));
        // before is the shop as opened with 100 points and max hp 3. after comes two buy clicks
        // later, when one purchase at 60 has left 40 points and raised the max to 4.
        string before = run.Show(1), after = run.Show(2);
        foreach (string row in new[] { "\"Heal\"", "\"Big Heart\"", "\"Sharp Teeth\"", "\"Stamina\"", "\"Quick Breath\"" })
            Assert.Contains("nameLabel " + row, before);
        Assert.Contains("cost \"60\"", before);
        Assert.Equal(0, Count(before, "[button off]"));
        Assert.Contains("hp=1/3", before);
        Assert.Contains("score=100", before);
        Assert.Contains("nameLabel \"Huge Heart\"", after);
        Assert.Contains("cost \"120\"", after);
        Assert.Contains("hp=1/4", after);
        Assert.Contains("score=40", after);
        Assert.Equal(2, Count(after, "[button off]"));
        Assert.Contains("CompletePanel [CompletePanel]", run.Show(3));
        Assert.Contains("score=40", run.Show(3));
        // The bought power-up is saved escaped, as maxHitPointLimit:1 with the colon written %3A.
        Assert.True(run.Saved(".powerUpData", "maxHitPointLimit%3A1"));
    }

    [Fact]
    public void FreeingTheCaptivePlaysTheEndCompletesTheMissionAndTheLastTapWins()
    {
        // There are three snapshots: the prompt after the cage breaks, the progress screen at
        // 100%, and the win panel after progressTap.
        HostRun run = HostRun.Start(Continue + "wait 3;" + Strike + "wait 3;show;wait 4;show;click progressTap;wait 0.5;show",
            Save(Captive, "i .score 200\n"));
        Assert.Contains("[Wwise] PostEvent Play_Cage_Broken", run.Out);
        Assert.Contains("[Wwise] SetSwitch Map_List Story_End", run.Out);
        Assert.Contains("[Analytics] achievement_done Type=achievement ID=18 Part=20", run.Out);
        Assert.Contains("nameLabel \"Journey's End\"", run.Show(0));
        Assert.Contains("progressLabel \"100%\"", run.Show(1));
        Assert.Contains("WinPanel [WinPanel]", run.Show(2));
        Assert.Contains("totalValue \"200\"", run.Show(2));
        Assert.True(run.Saved(".playerReachedPart", 20));
        Assert.Contains("playerRecodData\t20%3A", run.Prefs);
    }

    [Fact]
    public void ClearingTheFirstBossUnlocksAChapterAndTheLoopModeInTheMenu()
    {
        HostRun run = HostRun.Start(Continue + "wait 3;" + Strike + "wait 0.5;show", Save(FirstLair));
        Assert.Contains("[Wwise] SetSwitch Map_List Boss_End", run.Out);
        Assert.Contains("nameLabel \"New story chapter unlocked!\"", run.Show());
        Assert.Contains("nameLabel \"Loop Mode unlocked!\"", run.Show());
        Assert.True(run.Saved(".finishedBossCnt", 1));

        // A fresh HostRun on run.Prefs opens the menu from the save this run wrote, so the unlocks
        // are read back from the prefs and not held in memory.
        HostRun menu = HostRun.Start("wait 1;click zoomIn;show", run.Prefs);
        Assert.Contains("newStoryIndicator [image]", menu.Show());
        Assert.Contains("dlcNewerIcon [image]", menu.Show());
        Assert.DoesNotContain("dlcLockIcon", menu.Show());
    }

    [Fact]
    public void PlayAdvancesAchievementsACompletedOneIsPromptedProgressIsKeptAcrossRunsAndTheLoopModeAdvancesNone()
    {
        // The save starts achievement 10 at 10:49. The run must take it to 10:50, which completes
        // it.
        HostRun run = HostRun.Start(Continue + "wait 3;" + Strike + "wait 0.2;show", Save(Captive, "s .achievementData 10%3A49\n"));
        Assert.Contains("Achievement BreakBrick (Achievement) Progressed", run.Out);
        Assert.Contains("[Analytics] achievement_done Type=achievement ID=10 Part=20", run.Out);
        Assert.Contains("nameLabel \"Brick Breaker\"", run.Show());
        Assert.Contains("10%3A50", run.Prefs);

        HostRun menu = HostRun.Start("wait 1;click achievementBtn;show", run.Prefs);
        Assert.Contains("countLabel \"1/22\"", menu.Show());
        Assert.Contains("bronze [image]\n  nameLabel \"Brick Breaker\"", menu.Show());

        // Loop mode started from the Returning save: eating plays its sound, yet no achievement
        // logs progress, and the saved .achievementData must be exactly 1:40|5:1.
        HostRun loop = HostRun.Start("wait 1;click zoomIn;click changeDLCBtn;wait 1;click dlcBtn;wait 5", HostRun.Returning);
        Assert.Contains("[Wwise] PostEvent Play_Eat", loop.Out);
        Assert.DoesNotContain("Achievement ", loop.Out);
        Assert.True(loop.Saved(".achievementData", "1%3A40%7C5%3A1"));
    }

    [Fact]
    public void TheCampRecordPaysThreePointsASecondUnderTheEstimateAndNeverLowersTheBest()
    {
        // A best score of 5000 is far above what this record can reach (150 plus the time bonus),
        // so the record must not replace it.
        HostRun run = HostRun.Start(Continue + "wait 3", Save(FirstCamp, "i .score 200\ni .playerSavedFood 50\nf .estimateTime 40\ni .bestScore 5000\n"));
        Assert.Contains("Est Time From CheckPointer 40", run.Out);
        float time = float.Parse(Regex.Match(run.Out, "Time During CheckPointer ([0-9.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        // Worked example: a checkpoint time of 12.3 s is 27.7 s under the estimate, which rounds
        // to 28, so the score is 150 + 28 × 3 = 234. Halves round to even, so a gap of 12.5 gives
        // 12. Any time over 40 s pays nothing.
        int score = 150 + Math.Max((int)Math.Round(40 - time, MidpointRounding.ToEven), 0) * 3;
        // The int cast truncates the time in hundredths. After the time, the record holds the food
        // and then the score.
        Assert.Contains("playerRecodData\t6%3A" + (int)(time * 100) + "%2C150%2C" + score + "\n", run.Prefs);
        Assert.True(run.Saved(".bestScore", 5000));
        // timeScoreAcc keeps only the time bonus, which is the score less its 150 base.
        Assert.True(run.Saved(".timeScoreAcc", score - 150));
    }

    [Fact]
    public void PowerUpsSellTheNextOptionOfEachGroupAtItsCostNothingPastTheMaxAndHealIsLeftOutOfTheHint()
    {
        // Sets the bought counts directly on the shared GameStatus, with no save loaded.
        Singleton<GameStatus>.GetInstance().powerUpData = "maxEnergy:1|damage:2";
        var shop = new GameObject("shop").AddComponent<PowerUpManager>();
        List<PowerUpItem> rows = shop.GetCurrentShopingItems();
        Assert.Equal(new[] { "POWERUP_HP", "POWERUP_HEART_1", "POWERUP_DAMAGE_2", "POWERUP_ENERGY_2", "POWERUP_RECOVER_1" }, rows.ConvertAll(r => r.name));
        Assert.Equal(new[] { 30, 60, 100, 80, 40 }, rows.ConvertAll(r => r.cost));
        Assert.Equal(new[] { -1, 1, 0, -1 }, new[] { shop.GetItemLevel(rows[1]), shop.GetItemLevel(rows[2]), shop.GetItemLevel(rows[3]), shop.GetItemLevel(rows[4]) });
        int options = 0;
        shop.GetItemOptionLvInGroup(rows[4], ref options);
        Assert.Equal(1, options);
        Assert.Equal("POWERUP_ENERGY_1", shop.GetItemOptionName(rows[3]));

        // Worked example: with 39 points, Heal at 30 is affordable. CanAffordAny leaves Heal out,
        // though, and the cheapest other row costs 40, so it turns true only at 40.
        Singleton<ScoreManager>.GetInstance().score = 39;
        Assert.True(shop.CanAffordHP());
        Assert.False(shop.CanAffordAny());
        Singleton<ScoreManager>.GetInstance().score = 40;
        Assert.True(shop.CanAffordAny());
        // Saved under an id of this test's own, the ids other tests load staying as they were.
        string id = PlayerPrefs.GetString("UniqueID");
        PlayerPrefs.SetString("UniqueID", "camps");
        shop.Save();
        PlayerPrefs.SetString("UniqueID", id);
        Assert.Equal("maxEnergy:1|damage:2", Singleton<GameStatus>.GetInstance().powerUpData);

        // A group at its max sells nothing more, whatever the score; Clear empties the save.
        Assert.True(shop.IsGainedItemMax(rows[2]));
        // 1000 points would pay for any row, so an unchanged score shows that PowerUp refused the
        // maxed group.
        Singleton<ScoreManager>.GetInstance().score = 1000;
        shop.PowerUp(rows[2]);
        Assert.Equal(1000, Singleton<ScoreManager>.GetInstance().score);
        // Clear works on the shared GameStatus, so the same shop then reads the group as unbought
        // again.
        PowerUpManager.Clear();
        Assert.Equal(string.Empty, Singleton<GameStatus>.GetInstance().powerUpData);
        Assert.False(shop.IsGainedItemMax(rows[2]));
        Assert.Equal(-1, shop.GetItemLevel(rows[2]));
        UnityEngine.Object.DestroyImmediate(shop.gameObject);
    }

    [Fact]
    public void AnAchievementCompletesOnceAndCountsOnlyWhenItsRuleHolds()
    {
        // The manager's list then holds exactly these three achievements in Add order, which is
        // why the asserts use indexes 0 to 2.
        Engine.RegisterPrefab("Prefabs/Achievement/Achievement", () =>
        {
            AchievementGroup group = new GameObject("Achievement").AddComponent<AchievementGroup>();
            Achievement kills = new GameObject("Kills").AddComponent<Achievement>();
            kills.id = 1; kills.listenOn = AchievementEvent.KillEnemy; kills.complete = 3;
            var careful = new GameObject("Careful").AddComponent<MissionComplete_LessThanTenDeath>();
            careful.id = 2; careful.listenOn = AchievementEvent.CompleteMission;
            var fewDeaths = new GameObject("FewDeaths").AddComponent<MissionComplete_LessThirtyDeath>();
            fewDeaths.id = 3; fewDeaths.listenOn = AchievementEvent.CompleteMission;
            kills.transform.SetParent(group.transform, false);
            careful.transform.SetParent(group.transform, false);
            fewDeaths.transform.SetParent(group.transform, false);
            group.achievements.Add(kills);
            group.achievements.Add(careful);
            group.achievements.Add(fewDeaths);
            return group.gameObject;
        });
        // Kills starts from one saved kill. Three more would make 4, yet the progress must read 3,
        // its complete value.
        Singleton<GameStatus>.GetInstance().achievementData = "1:1";
        // With 7 deaths, the test expects Careful to stay open and FewDeaths to complete on the
        // mission event.
        Singleton<GameStatus>.GetInstance().playerDeadTimes = 7;
        var achievements = Singleton<AchievementManager>.GetInstance();

        for (int i = 0; i < 3; i++) achievements.TriggerEvent(AchievementEvent.KillEnemy, null);
        achievements.TriggerEvent(AchievementEvent.CompleteMission, null);
        Assert.Equal(3, achievements.achievements[0].GetProgress());
        Assert.False(achievements.achievements[1].IsComplete());
        Assert.True(achievements.achievements[2].IsComplete());
        Assert.Equal(2, achievements.GetCompletedAchievementCnt());
        achievements.Save();
        // Saved as id:progress pairs joined by "|". Careful, still open, is saved as 0.
        Assert.Equal("1:3|2:0|3:1", Singleton<GameStatus>.GetInstance().achievementData);
    }

    [Fact]
    public void TheBossesLeftAreThoseAfterTheCurrentSegmentTheMarkersSitAtTheirSegmentsAndAReloadNamesTheCampsAfresh()
    {
        // Five one-part segments of chapter 1. Only Start is not run as a sequence.
        SequenceData data = new GameObject("sequence").AddComponent<SequenceData>();
        data.sequence = new List<ProcedureSegmentParts>();
        foreach (string name in new[] { "Start", "Lair", "Camp", "Lair", "Lair" })
        {
            ProcedureSegmentParts parts = new GameObject(name).AddComponent<ProcedureSegmentParts>();
            parts.chaperName = "1";
            parts.AddPart(name, 100);
            parts.segments[0].includeBoss = name == "Lair";
            parts.segments[0].includeCamp = name == "Camp";
            parts.runAsSequence = name != "Start";
            data.sequence.Add(parts);
        }
        var creator = Singleton<ProcedureSegmentCreator>.GetInstance();
        creator.looped = false;
        creator.SetSequenceList(new List<GameObject> { data.gameObject });
        creator.ExtentSequenceBy(100);
        // Lairs sit at 1, 3 and 4, and the current segment is never counted. From 1 two lairs
        // remain, and from 2 still two.
        Assert.Equal(new[] { 3, 2, 2, 1, 0 }, new[] { 0, 1, 2, 3, 4 }.Select(creator.GetRemainBossCnt));
        // Gives the k-th lair's segment index, or -1 once k passes the last lair.
        Assert.Equal(new[] { 1, 3, 4, -1 }, new[] { 0, 1, 2, 3 }.Select(creator.GetBossSegmentIndex));
        Assert.Equal(2, creator.GetNextCampIndex(0));
        // The camp at 2 is found when starting from 2 itself, so the search includes the current
        // segment.
        Assert.Equal(2, creator.GetNextCampIndex(2));
        // Setting the same list again and extending in two steps must give five names, not ten,
        // and the same boss indexes as the first layout.
        creator.SetSequenceList(new List<GameObject> { data.gameObject });
        creator.ExtentSequenceBy(2);
        creator.ExtentSequenceBy(100);
        // The number after the chapter counts the camps reached: 1-0 before the camp and 1-1 from
        // the camp on.
        Assert.Equal(new[] { "1-0", "1-0", "1-1", "1-1", "1-1" }, creator.displayName);
        Assert.Equal(new[] { 1, 3, 4, -1 }, new[] { 0, 1, 2, 3 }.Select(creator.GetBossSegmentIndex));
    }
}
