/*
 * Starts the host program, types clicks, keys and waits into it, and checks the snapshot taken at
 * each show step, the logged output and the saved prefs. Fresh runs start with no save and show
 * English labels. Runs on HostRun.Returning start from a save whose language is Simplified
 * Chinese, whose music is muted and whose loop mode is open. Some tests hand one run's Prefs to a
 * second run to check that a choice was kept.
 */
using Xunit;

/// <summary>
/// The menu's jobs, each tried from the start of the host program with typed input, on a
/// fresh PlayerPrefs file or on one holding a save.
/// </summary>
public class MenuJobsTests
{
    [Fact]
    public void LaunchCreatesTheCommonUIAndTheMenuInTheSavedLanguageAndStartsTheMusic()
    {
        // A fresh start has no save, so the labels are English and the music plays unmuted.
        HostRun fresh = HostRun.Start("wait 1;show");
        Assert.Contains("LaunchPanel [LaunchPanel]", fresh.Show());
        Assert.Contains("achievementBtn [button] \"Achievements\"", fresh.Show());
        Assert.Contains("Mute BGM False", fresh.Out);
        Assert.Contains("[Wwise] PostEvent Play_Mus_Sys", fresh.Out);
        Assert.Contains("Switch BGM Main", fresh.Out);

        HostRun saved = HostRun.Start("wait 1;show", HostRun.Returning);
        Assert.Contains("achievementBtn [button] \"成就\"", saved.Show());
        Assert.Contains("Mute BGM True", saved.Out);
        // Nothing may reach the error output when starting from a save.
        Assert.Equal("", saved.Err);
    }

    [Fact]
    public void ZoomShowsTheButtonsThatFitTheSaveAndZoomOutHidesThem()
    {
        HostRun fresh = HostRun.Start("wait 1;show;click zoomIn;show;click logo;show");
        // The two leading spaces match startBtn only as an indented row of the snapshot.
        Assert.DoesNotContain("  startBtn ", fresh.Show(0));
        Assert.Contains("  startBtn [button] \"Start\"", fresh.Show(1));
        Assert.DoesNotContain("continueBtn", fresh.Show(1));
        // Clicking logo zooms out again, and the start button must be gone.
        Assert.DoesNotContain("  startBtn ", fresh.Show(2));

        HostRun saved = HostRun.Start("wait 1;click zoomIn;show", HostRun.Returning);
        Assert.Contains("continueBtn [button] \"继续\"", saved.Show());
        Assert.Contains("restartBtn [button] \"重新开始\"", saved.Show());
        Assert.DoesNotContain("  startBtn ", saved.Show());
    }

    [Fact]
    public void OptionsToggleAndSaveTheSoundsSwitchTheLanguageAndOpenTheLinks()
    {
        // Opens options, toggles music, sound and vibration, opens the terms, privacy and contact
        // links, confirms, tries editButton, confirms, then picks ru and waits for the labels to
        // change.
        HostRun run = HostRun.Start("wait 1;click optionBtn;show;click music;click sound;click vibration;show;"
            + "click tosBtn;click ppBtn;click contactBtn;show;click confirmBtn;click editButton;show;click confirmBtn;"
            + "click dropDownButton;click ru;wait 0.5;show", HostRun.Returning);
        Assert.Contains("music [button off]", run.Show(0));
        Assert.Contains("dropDownButton [button] \"简体中文\"", run.Show(0));
        Assert.Contains("music [button]", run.Show(1));
        Assert.Contains("sound [button off]", run.Show(1));
        Assert.Contains("vibration [button off]", run.Show(1));
        // Each toggle flips its saved flag: music goes from muted to 0, and sound and vibration
        // from on to 1.
        Assert.True(run.Saved(".muteBGM", 0) && run.Saved(".muteSE", 1) && run.Saved(".muteVibration", 1));
        Assert.Matches("OpenURL http://www.developer.example/contract/\\w+_termsofservice.shtml", run.Out);
        Assert.Matches("OpenURL http://www.developer.example/contract/\\w+_privacypolicy.shtml", run.Out);
        Assert.Contains("MessageScrollingBox [MessageScrollingBox]", run.Show(2));
        Assert.Contains("网络连接失败", run.Show(3));
        // After picking ru, the achievement button reads "Achievements" again instead of its
        // Chinese label.
        Assert.Contains("achievementBtn [button] \"Achievements\"", run.Show(4));
        Assert.True(run.Saved(".language", "ru"));
    }

    [Fact]
    public void StoryShowsTheChaptersOfTheFinishedBossesAndMarksThemRead()
    {
        // After skipBtn the story panel is gone and .storyUnlockedCnt is saved as 1, matching the
        // one open section.
        HostRun run = HostRun.Start("wait 1;show;click storyBtn;show;click skipBtn;show", HostRun.Returning);
        Assert.Contains("newStoryIndicator", run.Show(0));
        Assert.Contains("section1 [image]", run.Show(1));
        Assert.Contains("locked2 [image]", run.Show(1));
        Assert.DoesNotContain("section2", run.Show(1));
        Assert.DoesNotContain("StoryPanel", run.Show(2));
        Assert.True(run.Saved(".storyUnlockedCnt", 1));
    }

    [Fact]
    public void LeaderboardNeedsANetworkAndAchievementsListTheirProgress()
    {
        // The leaderboard shows the failure message, which is confirmed away before the
        // achievements list opens.
        HostRun run = HostRun.Start("wait 1;click rankBtn;show;click confirmBtn;click achievementBtn;show;click closeBtn;show", HostRun.Returning);
        Assert.Contains("网络连接失败", run.Show(0));
        Assert.Contains("countLabel \"1/22\"", run.Show(1));
        Assert.Contains("nameLabel \"驯熊师\"", run.Show(1));
        Assert.Contains("silver [image]", run.Show(1));
        Assert.DoesNotContain("AchievementPrompt", run.Show(2));
    }

    [Fact]
    public void PrivacyConsentIsAskedOnTheFirstButtonAndSavedOnce()
    {
        HostRun run = HostRun.Start("wait 1;click storyBtn;show;click thirdBtn;show;click confirmBtn;show;click confirmBtn;"
            + "click storyBtn;show");
        Assert.Contains("MessageLocationDialog [MessageLocationDialog]", run.Show(0));
        Assert.Contains("MessageScrollingBox", run.Show(1));
        Assert.Contains("MessageScrollingBox", run.Show(2));
        Assert.Contains("StoryPanel [StoryPanel]", run.Show(3));
        Assert.True(run.Saved(".agreePrivacy", 1));

        // The second run loads the first run's prefs, with tabs turned into spaces, and opens the
        // story at once, which shows that the consent was kept.
        HostRun again = HostRun.Start("wait 1;click storyBtn;show", run.Prefs.Replace('\t', ' '));
        Assert.Contains("StoryPanel [StoryPanel]", again.Show());
    }

    [Fact]
    public void ModeSwitchIsLockedUntilABossIsFinishedThenSlidesToTheLoopMode()
    {
        // Without the loop mode open, the switch shows the lock message instead of sliding.
        HostRun locked = HostRun.Start("wait 1;click zoomIn;click changeDLCBtn;show");
        Assert.Contains("Defeat the first boss to unlock Loop Mode.", locked.Show());

        HostRun open = HostRun.Start("wait 1;click zoomIn;click changeDLCBtn;wait 1;show", HostRun.Returning);
        Assert.Contains("dlcBtn [button] \"无尽模式\"", open.Show());
        Assert.Contains("changeNormalBtn [button]", open.Show());
    }

    [Fact]
    public void RestartConfirmClearsTheRunShowsTheComicAndLoadsTheGame()
    {
        HostRun cancel = HostRun.Start("wait 1;click zoomIn;click restartBtn;show;click cancelBtn;show", HostRun.Returning);
        Assert.Contains("开始新游戏？", cancel.Show(0));
        Assert.Contains("continueBtn", cancel.Show(1));
        // After a cancel, no Saved( line may appear in the output.
        Assert.DoesNotContain("Saved(", cancel.Out);

        HostRun run = HostRun.Start("wait 1;click zoomIn;click restartBtn;click confirmBtn;show;"
            + "click tapButton;click tapButton;click tapButton;click tapButton;wait 1;show", HostRun.Returning);
        Assert.Contains("ComicPanel [ComicPanel]", run.Show(0));
        Assert.DoesNotContain("LaunchPanel [LaunchPanel]", run.Show(0));
        Assert.Contains("LoadingPanel [LoadingPanel]", run.Show(1));
        Assert.DoesNotContain("ComicPanel", run.Show(1));
    }

    [Fact]
    public void BackKeyAsksToQuitCancelResumesConfirmQuits()
    {
        // The script has three shows, but confirm quits first, so only two are echoed as "> show"
        // and the output ends with the host's quit line.
        HostRun run = HostRun.Start("wait 1;key Escape;show;click cancelBtn;show;key Escape;click confirmBtn;show");
        Assert.Contains("textLabel \"Quit the game?\"", run.Show(0));
        // Both bus volume events must be posted, one for the quit dialog opening and one for the
        // cancel.
        Assert.Contains("Set_Bus_Volume_Pause", run.Out);
        Assert.Contains("Set_Bus_Volume_Resume", run.Out);
        Assert.DoesNotContain("Quit the game?", run.Show(1));
        Assert.EndsWith("host: quit\n", run.Out);
        Assert.Equal(2, run.Out.Split("> show").Length - 1);
    }
}
