using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The devices and level mechanics: each job played from the start command in its own segment, the player
// tapping on and resting when tired; then the rules beneath.
public class DevicesJobsTests
{
    const string Save = "i .tutorialDone 1\ni .agreePrivacy 1\n";

    // Menu, start, then taps every gap seconds with a rest of 6 s after every rest-th one, each followed by `show`.
    static HostRun Play(string segment, string gap, int rest, int taps = 40)
    {
        var s = new StringBuilder("wait 1;click zoomIn;click startBtn;wait 1.5;click axisButton;wait 0.3;show;");
        for (int i = 1; i <= taps; i++)
            s.Append("click axisButton;wait " + gap + ";show;" + (i % rest == 0 ? "wait 6;" : ""));
        return HostRun.Start(s.ToString(), Save, segment + ",Exit");
    }

    static void Has(HostRun run, params string[] lines)
    {
        foreach (string l in lines) Assert.Contains(l, run.Out);
    }

    // Each tap with what it played and the `show` after it: a tap grips at most once, within 0.3 s, so the show after
    // a tap names the head that gripped then.
    static string[] Taps(HostRun run)
    {
        return run.Out.Split("> click axisButton").Skip(1).ToArray();
    }

    static int[] Order(HostRun run, params string[] lines)
    {
        return lines.Select(l => run.Out.IndexOf(l)).ToArray();
    }

    // The `show` lines listing the devices in play ("  devices Bob -40°, Chopstick 0° lit punched, ...").
    static List<string> Devices(HostRun run)
    {
        return run.Out.Split('\n').Where(l => l.StartsWith("  devices ")).Select(l => l.Substring(10)).ToList();
    }

    // The tilt of the named device at each `show`.
    static List<int> Tilts(HostRun run, string device)
    {
        return Devices(run).Select(l => l.Split(", ").First(d => d.StartsWith(device + " ")))
            .Select(d => int.Parse(d.Split(' ')[1].TrimEnd('°'))).ToList();
    }

    [Fact]
    public void GrippingEachStickyDeviceBrightensPunchesAndSoundsIt()
    {
        HostRun run = Play("Sticky", "0.35", 10);
        Has(run, "Play_Bob_Stick", "Achievement StickBob", ":Bob", "Play_Chop_Stick", ":Chopstick",
            "Play_Windmill_Stick", ":Windmill", "Play_Step_Stick", "Play_PA_Ground", ":FloatingStep");
        List<string> devices = Devices(run);
        foreach (string d in new[] { "Windmill", "Chopstick", "FloatingStep", "TapButton" })
            Assert.Contains(devices, l => l.Contains(d + " ") && l.Split(", ").Any(x => x.StartsWith(d + " ") && x.EndsWith(" lit punched")));
        // Bob swings its 40 degrees either way; the chopstick tilts a notch of 15 and back.
        Assert.Contains(40, Tilts(run, "Bob").Select(System.Math.Abs));
        Assert.Contains(15, Tilts(run, "Chopstick").Select(System.Math.Abs));
        // The windmill turns one way, flips the other when gripped, and stands while the button is pressed.
        List<int> mill = Tilts(run, "Windmill");
        var steps = mill.Zip(mill.Skip(1), (a, b) => b - a).Where(d => System.Math.Abs(d) < 90).ToList();
        Assert.Contains(steps, d => d > 0);
        Assert.Contains(steps, d => d < 0);
        Assert.Contains(0, steps);
        // The middle bridge step breaks once stood on: three steps, then two.
        int[] counts = devices.Select(l => l.Split(", ").Count(x => x.StartsWith("FloatingStep "))).ToArray();
        Assert.Equal(3, counts[0]);
        Assert.Equal(2, counts[^1]);
        // The button: pressed it stops the windmill and shows its countdown, 3 s later it springs back.
        int[] at = Order(run, "Play_Button_Press", "Play_Windmill_Off", "Play_Windmill_On");
        Assert.True(at[1] >= 0 && at[0] > at[1] && at[2] > at[0]);
        Assert.Contains("  progress [image]", run.Out.Substring(at[0], at[2] - at[0]));
        // A bridge of one step: that step is the middle one, and it sways, stood on or not.
        Hearing();
        FloatingBridge single = new GameObject("Bridge").AddComponent<FloatingBridge>();
        GameObject only = new GameObject("FloatingStep", typeof(Rigidbody2D), typeof(FloatingStep));
        only.transform.parent = single.transform;
        Engine.Frames(2);
        single.OnStepTaped(only);
        Engine.Frames(30);
        Vector3 swayed = only.transform.position;
        Object.DestroyImmediate(single.gameObject);
        Assert.False(float.IsNaN(swayed.x));
    }

    [Fact]
    public void MovingGroundCarriesOpensSlidesAndBlows()
    {
        HostRun run = Play("Ground", "0.3", 8);
        Has(run, "Play_Umbrella_Alert", "Play_Umbrella_Attack", "Play_Fork_Shake", "Play_Fork_Attack", "Lilies LilyOpen",
            "Lilies LilyShut", "Play_SpinDoor_Loop", ":Stick1", ":Lift", ":Gust", "Play_Wind_Blow",
            "Play_Ice_Stick", "Play_Ice_Slide", "timeScale=0.00", "Play_Ice_Stop");
        // The wind blows a head that comes in reach once, not every frame.
        Assert.Single(run.Out.Split("PostEvent Play_Wind_Blow").Skip(1));
        // The magnet's food homes in on the player before it has left the entrance: the whole group eaten.
        Assert.Contains("Achievement CollectCookie", run.Out.Substring(0, run.Out.IndexOf("  player pos")));
        // The gate opens as a head comes near and shuts as one leaves; a head in its way holds the shutting leaf
        // back: two shows in one shutting (no opening between) where the leaf, not yet home, has not moved on.
        HostRun door = Play("Doorway", "0.3", 9);
        Has(door, "Play Audio Play_Door_Open", "Play Audio Play_Door_Close");
        var gate = Regex.Matches(door.Out, @"PostEvent Play_Door_Open|Door shut (\d+\.\d+)");
        bool held = false;
        for (int i = 1; i < gate.Count; i++)
            if (gate[i].Groups[1].Success && gate[i - 1].Groups[1].Success)
            {
                float before = float.Parse(gate[i - 1].Groups[1].Value), after = float.Parse(gate[i].Groups[1].Value);
                held |= before > 0 && after >= before;
            }
        Assert.True(held);
        // Opened while it backs off from a head, the gate opens on from there: shown opening, its leaf never nears shut.
        HostRun reopen = Play("Doorway", string.Join(";show;wait ", Enumerable.Repeat("0.1", 6)), 4);
        var leaf = Regex.Matches(reopen.Out, @"PostEvent Play_Door_Close|Door (shut|open) (\d+\.\d+)").ToList();
        Assert.DoesNotContain(leaf.Zip(leaf.Skip(1)), p => p.First.Groups[1].Value == "open" && p.Second.Groups[1].Value == "open"
            && float.Parse(p.Second.Groups[2].Value) < float.Parse(p.First.Groups[2].Value));
        // Ice that has slid and come to rest ends no slide again when something solid bumps it.
        Hearing();
        GameObject iceGo = new GameObject("Ice", typeof(Rigidbody2D), typeof(BoxCollider2D));
        SlipEntity ice = iceGo.AddComponent<SlipEntity>();
        Stages ends = iceGo.AddComponent<Stages>();
        ice.OnEnd.Add(new EventDelegate(ends, "One"));
        ice.SlipD(Vector3.right);
        Engine.Frames(90);
        GameObject crate = new GameObject("Crate", typeof(Rigidbody2D), typeof(BoxCollider2D));
        crate.transform.position = iceGo.transform.position;
        Engine.Frames(5);
        Object.DestroyImmediate(iceGo);
        Object.DestroyImmediate(crate);
        Assert.Single(ends.log);
    }

    [Fact]
    public void HazardsHurtThePlayerAndKnockedProjectilesHurtEnemies()
    {
        HostRun bomb = Play("Hazards", "0.3", 6, 16);
        Has(bomb, "Play_Bomb_Trigger", "Play_Bomb_Explode", "Hurt From Blast", "Play_Dummy_Hit", "ADD DummyWhisker", "Activate 1",
            "Dispatch Event Part_Common_FlagDisappear");
        // The fuse ticks each second of its 3, the last with its own sound, then the bomb blows.
        string fuse = bomb.Out.Substring(bomb.Out.IndexOf("Play Audio Play_Bomb_Trigger"));
        fuse = fuse.Substring(0, fuse.IndexOf("Play Audio Play_Bomb_Explode"));
        Assert.Equal(3, fuse.Split("Play Audio Play_Bomb_Count ").Length - 1);
        Assert.Single(fuse.Split("Play Audio Play_Bomb_Count_Last").Skip(1));
        // A giant knocks the crate away; the saw hits its post; a tap over the thorns hurts.
        Has(Play("Crate", "0.3", 6, 16), "Play_Bigger", "Play_Post_Hit", "Play_PA_Enemy_Undead");
        Has(Play("Spikes", "0.3", 6, 4), "Hurt From Thorns");
        HostRun volley = HostRun.Start("wait 1;click zoomIn;click startBtn;wait 2.5;" + string.Concat(Enumerable.Repeat("click axisButton;wait 0.3;show;", 24)),
            Save, "Volley,Exit");
        Has(volley, "Play_Arrow_Fire", "Play_Shell_Fire", "Play_Boomerang_Fire", "Play_Flak_Fire", "Hurt From ", " dead",
            "Play_Flak_Knocked", "Play_FlakGun_Hit");
        // A blast zone given a shorter zone's settings closes on that time, its burst put out with it.
        RangeDamage zone = new GameObject("Zone", typeof(CircleCollider2D)).AddComponent<RangeDamage>();
        RangeDamage quick = new GameObject("Quick", typeof(CircleCollider2D)).AddComponent<RangeDamage>();
        quick.durationTime = 0.25f;
        zone.Copy(quick);
        zone.particle = new GameObject("Burst");
        zone.Activate();
        Engine.Frames(30);
        Assert.False(zone.GetComponent<CircleCollider2D>().enabled);
        Assert.False(zone.particle.activeSelf);
    }

    [Fact]
    public void BricksBreakOverTheirHitsAndRewardTheMatchingHead()
    {
        HostRun run = Play("Bricks", "0.3", 14);
        Has(run, "Play_Brick_Hit", "Achievement BreakBrick", "Play_Brick_Broken", "Play_CatBrick_Broken",
            "Play_HeartBrick_Broken", "Play_Recover", " giant", "Play_Eat");
        // The dog slabs: the dog (trackB) gripping one is rewarded, the cat (trackA) is not; both happen.
        var slabs = Taps(run).Where(t => t.Contains("Play Audio Play_DogSlab_Broken"))
            .Select(t => (t.Contains("Play Audio Play_Brick_Right") ? "right " : "wrong ") + t.Substring(t.IndexOf(" hold=") + 6).Split(':')[0]).ToList();
        Assert.Equal(new[] { "right trackB", "wrong trackA" }, slabs);
        // The three-hit brick takes two hits before the one that breaks it.
        string before = run.Out.Substring(0, run.Out.IndexOf("Play Audio Play_Brick_Broken"));
        Assert.Equal(2, before.Split("Play Audio Play_Brick_Hit").Length - 1);
        // A giant swings at 0.8 of the top speed: the heads' middle moves under 1.15 in the 0.3 s between two shows.
        var giant = Regex.Matches(run.Out, @"show t=([\d.]+)\n(?:  [^\n]*\n)*?  player pos=\(([-\d.]+),([-\d.]+)\)[^\n]* giant\n")
            .Select(m => m.Groups.Cast<Group>().Skip(1).Select(g => float.Parse(g.Value, CultureInfo.InvariantCulture)).ToArray()).ToList();
        for (int i = 1; i < giant.Count; i++)
            if (giant[i][0] - giant[i - 1][0] < 0.35f)
                Assert.True(new Vector2(giant[i][1] - giant[i - 1][1], giant[i][2] - giant[i - 1][2]).magnitude < 1.15f);
    }

    [Fact]
    public void LevelLogicRunsFromTheHallToTheGoal()
    {
        HostRun run = Play("Logic", "0.35", 8, 36);
        Has(run, "Play_UI_Banana_Goal", "Listen Event Part_Common_FlagDisappear", "Dispatch Event Part_L08_SmallBeeDead", "Trigged",
            "Camera Control Recover", "Play_UI_Hidden", "Achievement CompleteMission");
        Assert.Contains(run.Out.Split('\n'), l => l.StartsWith("  camera ") && float.Parse(l.Substring(l.IndexOf("size=") + 5)) > 13.5f);
        // The hall is out of reach of the entrance: the goal is reached by play, not before the first tap.
        string before = run.Out.Substring(0, run.Out.IndexOf("> click axisButton"));
        Assert.DoesNotContain("Achievement CompleteMission", before);
        Assert.DoesNotContain("Show Progress", before);
        // The hall fires enter, stick, leave and fully leave in turn, and then nothing more.
        int[] at = Order(run, "Dispatch Event Part_Common_FlagDisappear", "Trigger::Sticked In", "Trigger::Leaved", "Trigger::Fully Leaved");
        Assert.True(at[0] > before.Length && at[0] < at[1] && at[1] < at[2] && at[2] < at[3]);
        Assert.DoesNotContain("Trigger::", run.Out.Substring(at[3] + 21));
        Assert.DoesNotContain("Dispatch Event Part_Common_FlagDisappear", run.Out.Substring(at[3]));
        // A counter past its target of two uncounts when its three balls all leave at once.
        Hearing();
        GameObject area = new GameObject("Area", typeof(Rigidbody2D), typeof(BoxCollider2D));
        area.GetComponent<Rigidbody2D>().isKinematic = true;
        area.GetComponent<BoxCollider2D>().isTrigger = true;
        AreaCounter counter = area.AddComponent<AreaCounter>();
        counter.countObj = new GameObject("Ball");
        counter.count = 2;
        Stages uncounted = area.AddComponent<Stages>();
        counter.OnUnCounted.Add(new EventDelegate(uncounted, "Two"));
        List<GameObject> balls = Enumerable.Range(0, 3).Select(i => new GameObject("Ball", typeof(CircleCollider2D))).ToList();
        Engine.Frames(5);
        balls.ForEach(b => b.transform.position = Vector3.right * 10);
        Engine.Frames(5);
        balls.Add(counter.countObj);
        balls.Add(area);
        balls.ForEach(b => Object.DestroyImmediate(b));
        Assert.Single(uncounted.log);
    }

    // ---- the rules beneath ----

    // What a part that sounds needs in-process: the sound manager and a camera to hear from.
    static void Hearing()
    {
        if (!MonoSingleton<SoundManager>.GetInstance()) new GameObject("Sound").AddComponent<SoundManager>();
        if (!MonoSingleton<CameraManager>.GetInstance())
        {
            var cam = new GameObject("Camera", typeof(Camera));
            cam.tag = "MainCamera";
            cam.AddComponent<CameraManager>();
            Engine.Frames(1);
        }
    }

    class Stages : MonoBehaviour
    {
        public List<string> log = new List<string>();
        float elapsed;
        void Update() { elapsed += Time.deltaTime; }
        void Note(string s) { log.Add(s + "@" + Mathf.RoundToInt(elapsed * 10)); }
        public void One() { Note("1"); }
        public void Two() { Note("2"); }
        public void Three() { Note("3"); }
        public void Four() { Note("4"); }
    }

    [Fact]
    public void PlatformRunsItsFourStagesHoldingAndDetectingOnlyInTheMaskedOnes()
    {
        GameObject go = new GameObject("lift", typeof(BoxCollider2D));
        Platform p = go.AddComponent<Platform>();
        p.vibrateTime = 4;
        p.resetTime = 0.5f;
        p.resetInStage = AttributeMask.Stage2;
        Stages s = go.AddComponent<Stages>();
        foreach (var (list, m) in new[] { (p.OnStageOne, "One"), (p.OnStageTwo, "Two"), (p.OnStageThree, "Three"), (p.OnStageFour, "Four") })
            list.Add(new EventDelegate(s, m));
        Engine.Frames(60 * 5);
        Object.DestroyImmediate(go);
        // Stage 2 is held 0.5 s: 1 s stages starting at 0, 1, 2.5, 3.5, the next round at 4.5.
        Assert.Equal(new[] { "1", "2", "3", "4", "1" }, s.log.Select(l => l.Substring(0, 1)));
        Assert.Equal(new[] { 0, 10, 25, 35, 45 }, s.log.Select(l => int.Parse(l.Split('@')[1])));
    }
}
