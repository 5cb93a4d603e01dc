using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 8, enemies and bosses: each job runs the host from its start (a returning player with three hearts
/// presses Start) with the level's sequence set to the enemies' segments.
/// </summary>
public class EnemiesJobsTests
{
    const string Save = "i .playerVisitIndex 0\ni .tutorialDone 1\ni .agreePrivacy 1\ni .finishedBossCnt 1\ni .storyUnlockedCnt 0\n"
        + "i .score 77\ni .hp 3\ni .maxHp 3\ns .language cn\ni .muteBGM 1\n";
    const string Play = "wait 1;click zoomIn;click startBtn;";

    static HostRun Run(string segment, string script)
    {
        return HostRun.Start(Play + script, Save, segment + ",Exit");
    }

    static int Count(string text, string line)
    {
        return Regex.Matches(text, Regex.Escape(line)).Count;
    }

    [Fact]
    public void AHeadGrippingBesideTheBeeHitsItTwiceAndItDiesWithItsLoot()
    {
        HostRun run = Run("Fight", "wait 0.5;show;wait 0.6;click axisButton;show;wait 2;click axisButton;show;wait 4;show");
        Assert.Contains("progress [image]", run.Show(0));
        Assert.Contains("enemy BeeBody hp=2/2 bar=1.00", run.Show(0));
        Assert.Contains("enemy BeeBody hp=1/2 bar=0.50 anim=hurt", run.Show(1));
        Assert.Contains("enemy BeeBody hp=0/2 anim=die", run.Show(2));
        Assert.Contains("Hurt From BeeBody", run.Out);
        Assert.Equal(2, Count(run.Out, "PostEvent Play_PA_Enemy\n"));
        Assert.Contains("Achievement KillBee (Achievement) Progressed", run.Out);
        Assert.Contains("Achievement KillEnemy (Achievement) Progressed", run.Out);
        Assert.Contains("PostEvent Play_UI_Hidden", run.Out);
        Assert.Contains("PostEvent Play_Enemy_Dead", run.Out);
        Assert.Contains("PostEvent Play_Eat", run.Out);
        Assert.DoesNotContain("progress [image]", run.Show());
        Assert.Contains("hp=2/3", run.Show());
    }

    [Fact]
    public void EachKindDoesWhatItsCodeSetsOut()
    {
        HostRun archers = Run("Archers", "wait 6");
        Assert.Contains("Bear Prepare", archers.Out);
        Assert.Contains("Bear Fire", archers.Out);
        Assert.Contains("Bear Idle 1", archers.Out);
        Assert.Contains("PostEvent Play_Turret_Fire", archers.Out);

        HostRun frog = Run("Frog", "wait 6");
        Assert.Contains("PostEvent Play_Bomb_Trigger", frog.Out);
        Assert.Contains("PostEvent Play_Bomb_Count", frog.Out);
        Assert.Equal(1, Count(frog.Out, "PostEvent Play_Bomb_Explode"));
        Assert.Contains("Achievement KillFrog (Achievement) Progressed", frog.Out);

        HostRun critters = Run("Critters", "wait 6");
        Assert.Contains("PostEvent Play_Rat_Rnd", critters.Out);

        HostRun moles = Run("Moles", "wait 9");
        Assert.True(Count(moles.Out, "PostEvent Play_Mole_Show") >= 2);

        // The flyer passing the entrance is hit, stands stunned, then goes on from where it was knocked to.
        HostRun flyer = Run("Critters", "wait 0.5;wait 0.6;click axisButton;show;wait 0.5;show;wait 0.7;show;wait 1;show");
        Assert.Contains("enemy FlyerBody hp=1/2 bar=0.50 anim=fly at (1.0,-2.2)", flyer.Show(0));
        Assert.Contains("enemy FlyerBody hp=1/2 bar=0.50 anim=fly at (1.0,-2.2)", flyer.Show(2));
        Assert.DoesNotContain("at (1.0,-2.2)", flyer.Show(3));

        // The snail retracts at the first hit; a second hit while it hides launches its shell.
        HostRun snail = Run("Snail", "wait 0.5;wait 0.6;click axisButton;wait 0.6;click axisButton;wait 0.6;click axisButton;show;wait 0.6;click axisButton;"
            + "wait 0.6;click axisButton;wait 0.6;click axisButton;show;wait 2;show");
        Assert.Contains("enemy SnailBody hp=2/3 bar=0.67 anim=retract", snail.Show(0));
        Assert.Contains("enemy SnailBody hp=1/3 bar=0.33 anim=roll", snail.Show(1));
        Assert.Contains("PostEvent Play_Shell_Hit", snail.Out);
        Assert.Matches(@"enemy SnailBody hp=1/3 bar=0.33 anim=roll at \(\d+\.\d,\d+\.\d\)", snail.Show(2));

        // The monkey king falls at one hit, drops his hat and an angry monkey jumps out to land by the door.
        HostRun monkeys = Run("Monkeys", "wait 0.5;wait 0.6;click axisButton;wait 0.6;click axisButton;wait 0.6;click axisButton;show;wait 2.6;show");
        Assert.Contains("enemy AngryBody hp=2/2 anim=jump at (1.2,1.5)", monkeys.Show(0));
        Assert.DoesNotContain("enemy Archer ", monkeys.Show(0));
        Assert.Contains("PostEvent Play_Monkey_Land", monkeys.Out);
        Assert.Contains("enemy AngryBody hp=2/2 bar=1.00 anim=idle at (4.2,1.5)", monkeys.Show(1));

        // The bee king stays while a small bee is left and leaves once both are gone.
        HostRun nest = Run("BeeNest", "wait 0.5;wait 0.6;click axisButton;wait 0.6;click axisButton;show;wait 1.6;show;wait 1;show");
        Assert.Contains("enemy KingBody", nest.Show(0));
        Assert.Equal(2, Count(nest.Show(0), "anim=die"));
        Assert.Contains("enemy KingBody", nest.Show(1));
        Assert.DoesNotContain("SmallBee", nest.Show(1));
        Assert.DoesNotContain("enemy KingBody", nest.Show(2));
    }

    [Fact]
    public void BossesFightFromTheirStates()
    {
        // Left alone, the bear dashes, warns and strikes, then stands stunned: only then do hits count (no "undead" mark).
        HostRun bear = Run("BearBoss", "wait 1.5;show;wait 7;show;wait 1;show;wait 1.5;show");
        Assert.Contains("enemy BearBossBody hp=2/2 bar=1.00 undead anim=down", bear.Show(0));
        Assert.Contains("Hurt From BearBossBody", bear.Out);
        Assert.Contains("enemy BearBossBody hp=2/2 bar=1.00 undead anim=readyfire", bear.Show(1));
        Assert.Contains("PostEvent Play_SpurPipe_Hit", bear.Out);
        Assert.Contains("anim=fire", bear.Show(2));
        Assert.Contains("enemy BearBossBody hp=2/2 bar=1.00 anim=stun", bear.Show(3));
        // Hit while it dashes, the bear only clangs.
        HostRun hit = Run("BearBoss", "wait 0.5;wait 0.7;click axisButton;wait 0.7;click axisButton;wait 0.7;click axisButton;wait 0.7;click axisButton;show");
        Assert.Contains("PostEvent Play_PA_Enemy_Undead", hit.Out);
        Assert.Contains("enemy BearBossBody hp=2/2 bar=1.00 undead", hit.Show());

        HostRun king = Run("HedgehogKing", "wait 12");
        Assert.Matches("Move From Node0 .*To Node", king.Out);
        Assert.True(Count(king.Out, "Move From") >= 2);
    }

    // An enemy whose face points up (Face UP takes hits from above) with a stun of one second.
    static AcceptDamageInDirection Shelled(out EnemyEntity enemy)
    {
        if (!MonoSingleton<SoundManager>.GetInstance()) new GameObject("Sound").AddComponent<SoundManager>();
        if (!MonoSingleton<CameraManager>.GetInstance())
        {
            var cam = new GameObject("Camera", typeof(Camera));
            cam.tag = "MainCamera";
            cam.AddComponent<CameraManager>();
        }
        Singleton<GameStatus>.GetInstance().tutorialOnAttack = 1;
        var go = new GameObject("Shelled");
        go.AddComponent<Face>().faceAxis = AxisDirection.UP;
        enemy = go.AddComponent<EnemyEntity>();
        enemy.hitPoint = 5;
        var stun = go.AddComponent<AcceptDamageInDirection>();
        stun.frontDegree = 90;
        Engine.Step();
        return stun;
    }

    [Fact]
    public void AHitCountsOnlyFromWithinFrontDegreeOfTheFaceAndStunsForItsTime()
    {
        var stun = Shelled(out EnemyEntity enemy);
        var head = new GameObject("Head");
        head.AddComponent<Header>();

        stun.Damage(Vector2.down, 1, head, 1);
        Assert.Equal(5, enemy.realHitPoint);
        stun.Damage(Vector2.up, 1, head, 2);
        Assert.Equal(3, enemy.realHitPoint);
        Assert.False(enemy.enabled);
        Engine.Frames(55);
        Assert.False(enemy.enabled);
        Engine.Frames(10);
        Assert.True(enemy.enabled);

        var rock = new GameObject("Rock");
        stun.Damage(Vector2.down, 1, rock, 1);
        Assert.Equal(2, enemy.realHitPoint);
    }
}
