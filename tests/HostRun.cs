using System;
using System.Diagnostics;
using System.IO;
using System.Text;

/// <summary>
/// Runs the host program from its start in a child process, with an input script and its own
/// PlayerPrefs file (optionally holding a save), and keeps what it printed.
/// </summary>
class HostRun
{
    public string Out;
    public string Err;
    public string Prefs;

    // A returning player: a run under way, the consent given, one boss finished.
    public const string Returning = "i .playerVisitIndex 3\ni .tutorialDone 1\ni .agreePrivacy 1\ni .finishedBossCnt 1\n"
        + "i .storyUnlockedCnt 0\ns .achievementData 1%3A40%7C5%3A1\ni .bestScore 1234\ni .score 77\ns .language cn\ni .muteBGM 1\n";

    public static HostRun Start(string script, string save = null, string sequence = null)
    {
        string dir = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string prefs = Path.Combine(dir, "prefs.txt");
        if (save != null) File.WriteAllText(prefs, save.Replace(' ', '\t'));
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            UseShellExecute = false, WorkingDirectory = dir,
        };
        info.Environment["PLAYERPREFS_FILE"] = prefs;
        info.Environment["GAME_SEED"] = "1";
        if (sequence != null) info.Environment["GAME_SEQUENCE"] = sequence;
        var run = new HostRun();
        var err = new StringBuilder();
        using (Process p = Process.Start(info))
        {
            p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (err) err.AppendLine(e.Data); };
            p.BeginErrorReadLine();
            p.StandardInput.Write(script.Replace(';', '\n') + "\n");
            p.StandardInput.Close();
            run.Out = p.StandardOutput.ReadToEnd();
            if (!p.WaitForExit(60000)) p.Kill();
            p.WaitForExit();
        }
        run.Err = err.ToString();
        run.Prefs = File.Exists(prefs) ? File.ReadAllText(prefs) : string.Empty;
        Directory.Delete(dir, true);
        return run;
    }

    /// <summary>The lines printed by the n-th `show` (0 first; -1 the last).</summary>
    public string Show(int n = -1)
    {
        string[] parts = Out.Split("> show\n");
        string block = parts[n < 0 ? parts.Length + n : n + 1];
        int end = block.IndexOf("\n> ");
        return end < 0 ? block : block.Substring(0, end);
    }

    public bool Saved(string key, object value)
    {
        return Prefs.Contains("\t" + Uri.EscapeDataString(key) + "\t" + value + "\n");
    }
}
