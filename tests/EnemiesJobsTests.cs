using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Enemies and bosses: each job runs the host from its start (a returning player with three hearts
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

        // One dying over a sticker that takes no grip, with none in reach, takes its hidden bar with it.
        Shelled(out EnemyEntity enemy);
        Engine.RegisterPrefab("Prefabs/System/DropGroup", () => new GameObject("DropGroup", typeof(DropGroup)));
        GameObject glass = new GameObject("Glass", typeof(BoxCollider2D), typeof(Sticker));
        glass.layer = LayerMask.NameToLayer("OnlySticker");
        glass.GetComponent<Sticker>().canStick = false;
        GameObject bar = new GameObject("Bar");
        bar.SetActive(false);
        enemy.hpBar = bar.AddComponent<HitpointBar>();
        enemy.dropList.Add(new DropItem());
        enemy.realHitPoint = 0;
        Object.Destroy(enemy.gameObject);
        Engine.Frames(2);
        Object.DestroyImmediate(glass);
        Assert.False(bar);
    }

    [Fact]
    public void EachKindDoesWhatItsCodeSetsOut()
    {
        // The bear and the turret shoot; a head knocks an arrow back into the balloon: it pops, and the bear is hurt, drops and is gone.
        HostRun popped = Run("Archers", "wait 1.6;click axisButton;wait 0.4;click axisButton;wait 0.4;click axisButton;wait 1;click axisButton;wait 1.2;"
            + "click axisButton;wait 0.8;click axisButton;wait 1.1;click axisButton;wait 0.4;click axisButton;wait 0.7;click axisButton;wait 0.9;click axisButton;wait 3;show");
        Assert.Contains("Bear Prepare", popped.Out);
        Assert.Contains("Bear Fire", popped.Out);
        Assert.Contains("Bear Idle 1", popped.Out);
        Assert.Contains("PostEvent Play_Turret_Fire", popped.Out);
        Assert.Contains("PostEvent Play_Arrow_Repulse", popped.Out);
        Assert.Contains("Bear Hurt 1", popped.Out);
        Assert.Contains("Bear Droped", popped.Out);
        Assert.DoesNotContain("BearBody", popped.Show());

        HostRun frog = Run("Frog", "wait 6");
        Assert.Contains("PostEvent Play_Bomb_Trigger", frog.Out);
        Assert.Contains("PostEvent Play_Bomb_Count", frog.Out);
        Assert.Equal(1, Count(frog.Out, "PostEvent Play_Bomb_Explode"));
        Assert.Contains("Achievement KillFrog (Achievement) Progressed", frog.Out);

        HostRun moles = Run("Moles", "wait 9");
        Assert.True(Count(moles.Out, "PostEvent Play_Mole_Show") >= 2);

        // The rat runs from the heads; the flyer passing the entrance is hit, stands stunned, then goes on from where it
        // was knocked to.
        HostRun flyer = Run("Critters", "wait 0.5;wait 0.6;click axisButton;show;wait 0.5;show;wait 0.7;show;wait 1;show");
        Assert.Contains("PostEvent Play_Rat_Rnd", flyer.Out);
        Assert.Contains("enemy FlyerBody hp=1/2 bar=0.50 anim=fly at (1.0,-2.2)", flyer.Show(0));
        Assert.Contains("enemy FlyerBody hp=1/2 bar=0.50 anim=fly at (1.0,-2.2)", flyer.Show(2));
        Assert.DoesNotContain("at (1.0,-2.2)", flyer.Show(3));
        // Fleeing at its speed of 3 a second, the rat reaches the top of its loop 0.65 s after it sets off from (3, 2).
        Assert.Matches(@"RatBody .* at \(4\.3,3\.5\)", Run("Critters", "wait 2.3;show").Show());

        // The snail retracts at the first hit; a second hit while it hides launches its shell, which explodes on the terrain.
        HostRun snail = Run("Snail", "wait 0.5;wait 0.6;click axisButton;wait 0.6;click axisButton;wait 0.6;click axisButton;show;wait 0.6;click axisButton;"
            + "wait 0.6;click axisButton;wait 0.8;click axisButton;show;wait 2;show");
        Assert.Contains("enemy SnailBody hp=2/3 bar=0.67 anim=retract", snail.Show(0));
        Assert.Contains("enemy SnailBody hp=1/3 bar=0.33 anim=roll", snail.Show(1));
        Assert.Contains("PostEvent Play_Shell_Hit", snail.Out);
        Assert.Contains("PostEvent Play_Shell_Explode", snail.Out);
        Assert.DoesNotContain("SnailBody", snail.Show(2));
        HostRun retracted = Run("Snail", "wait 0.5;wait 0.6;click axisButton;wait 0.6;click axisButton;wait 0.6;click axisButton;wait 2;show");
        Assert.Contains("enemy SnailBody hp=2/3 bar=0.67 anim=retracted", retracted.Show());
        // A launched shell that runs head-on into an entity turns back, whatever the distance between their centres.
        Shelled(out _);
        RocketEntity shell = new GameObject("Shell", typeof(Rigidbody2D), typeof(CircleCollider2D)).AddComponent<RocketEntity>();
        GameObject rock = new GameObject("Rock", typeof(CircleCollider2D));
        rock.transform.position = new Vector3(2, 0, 0);
        shell.gameObject.layer = rock.layer = LayerMask.NameToLayer("Entity");
        shell.GetComponent<CircleCollider2D>().radius = rock.GetComponent<CircleCollider2D>().radius = 0.25f;
        shell.GetComponent<Rigidbody2D>().gravityScale = 0;
        shell.isCircl = shell.isFire = true;
        shell.speed = 5;
        Engine.Step();
        shell.Damage(Vector2.left, 1, rock, 1);
        Engine.Frames(30);
        Assert.True(shell.transform.position.x < 1, "shell at " + shell.transform.position);

        // The monkey king falls at one hit, drops his hat and an angry monkey jumps out to land by the door.
        HostRun monkeys = Run("Monkeys", "wait 0.5;wait 0.6;click axisButton;wait 0.5;click axisButton;wait 0.6;click axisButton;show;wait 2.6;show");
        Assert.Contains("enemy AngryBody hp=2/2 anim=jump at (1.2,1.5)", monkeys.Show(0));
        Assert.DoesNotContain("enemy Archer ", monkeys.Show(0));
        Assert.Contains("PostEvent Play_Monkey_Land", monkeys.Out);
        Assert.Contains("enemy AngryBody hp=2/2 bar=1.00 anim=idle at (4.2,1.5)", monkeys.Show(1));
        // Given no spot to jump to, it jumps in place and lands there.
        HostRun stay = Run("MonkeyStay", "wait 0.5;wait 0.6;click axisButton;wait 0.5;click axisButton;wait 0.6;click axisButton;wait 2.6;show");
        Assert.Contains("enemy AngryBody hp=2/2 bar=1.00 anim=idle at (1.2,1.5)", stay.Show());

        // The bee king stays while a small bee is left and leaves once both are gone.
        HostRun nest = Run("BeeNest", "wait 0.5;wait 0.6;click axisButton;wait 0.6;click axisButton;show;wait 1.6;show;wait 1;show");
        Assert.Contains("enemy KingBody", nest.Show(0));
        Assert.Equal(2, Count(nest.Show(0), "anim=die"));
        Assert.Contains("enemy KingBody", nest.Show(1));
        Assert.DoesNotContain("SmallBee", nest.Show(1));
        Assert.DoesNotContain("enemy KingBody", nest.Show(2));
    }

    // Nine hearts: a boss fight costs a few.
    static HostRun Boss(string segment, string script)
    {
        return HostRun.Start(Play + "wait 0.5;click axisButton;" + script, Save.Replace("hp 3", "hp 9"), segment + ",Exit");
    }

    [Fact]
    public void EachBossFightsFallsAndIsCleared()
    {
        // The bear stops at the gripping head, strikes and stands stunned: a tap then hurts it; a tap moves the player
        // on, the next strike hurts the player and the second stun's tap kills the bear.
        HostRun bear = Boss("BearBoss", "wait 4.8;click axisButton;wait 0.3;show;wait 1.6;click axisButton;wait 2.6;click axisButton;wait 0.3;show;wait 3;show");
        Assert.Contains("Hurt From Strike", bear.Out);
        Assert.Contains("enemy BearBossBody hp=1/2 bar=0.50 undead anim=hurt", bear.Show(0));
        Assert.Contains("enemy BearBossBody hp=0/2 anim=die", bear.Show(1));
        Assert.Contains("Achievement KillBearBoss (Achievement) Progressed", bear.Out);
        Cleared(bear, "BearBossBody");

        // The king shoots (the heads knock the spikes back), is hurt and shields (hits then blocked), rolls shielded to other nodes and at zero escapes.
        HostRun king = Boss("HedgehogKing", string.Concat(Enumerable.Repeat("wait 0.5;click axisButton;wait 0.3;show;", 24)));
        Assert.Contains("PostEvent Play_Arrow_Repulse", king.Out);
        Assert.Contains("enemy KingBody hp=1/2 bar=0.50 undead anim=hurt at (-1.5,1.0)", king.Out);
        Assert.Contains("PostEvent Play_PA_Block", king.Out);
        Assert.Matches(@"KingBody hp=1/2 bar=0.50 undead anim=roll at \(-?[\d.]+,[\d.]+\)", king.Out);
        Assert.Contains("HedgehogKing Escape", king.Out);
        Assert.Contains("enemy KingBody hp=0/2 anim=roll", king.Out);
        Cleared(king, "KingBody");

        // The queen rolls into a spike pillar and is stunned near the entrance; hit there twice she dies.
        HostRun queen = Boss("HedgehogQueen", "wait 5.1;show;click axisButton;wait 0.3;click axisButton;wait 1;show;wait 1.8;click axisButton;wait 1;show");
        Assert.Contains("enemy QueenBody hp=2/2 bar=1.00 anim=stun", queen.Show(0));
        Assert.Contains("enemy QueenBody hp=1/2 bar=0.50 undead anim=roll", queen.Show(1));
        Assert.Contains("Achievement KillHedgeBoss (Achievement) Progressed", queen.Out);
        Cleared(queen, "QueenBody");
    }

    // The boss is gone, the end music plays and the clear unlocks a story chapter.
    static void Cleared(HostRun run, string body)
    {
        Assert.DoesNotContain("enemy " + body, run.Show());
        Assert.Contains("SetSwitch Map_List Boss_End", run.Out);
        Assert.Contains("nameLabel \"解锁了新的故事章节！\"", run.Out);
    }

    [Fact]
    public void TheBearIdlesDashesWarnsStrikesAndIsStunnedOnlyThenTakingHits()
    {
        // Dash (down) at the gripping head, stop, ready, strike, stun, idle: the bar's undead mark is off only in the stun;
        // a hit while it readies clangs and leaves the bar full.
        HostRun bear = Boss("BearBoss", "wait 1.2;show;wait 0.4;show;wait 0.8;show;wait 0.5;click axisButton;wait 0.1;show;wait 2;show;wait 2.5;show");
        string[] anims = { "undead anim=down", "undead anim=readystop", "undead anim=readyfire", "undead anim=readyfire", "anim=stun", "undead anim=idle" };
        for (int i = 0; i < anims.Length; i++) Assert.Contains("enemy BearBossBody hp=2/2 bar=1.00 " + anims[i], bear.Show(i));
        Assert.Contains("PostEvent Play_PA_Enemy_Undead", bear.Out);
        Assert.Contains("PostEvent Play_SpurPipe_Hit", bear.Out);

        // With a ledge between it and the gripping head, its dash ends above the ledge: it idles there, then dashes again.
        HostRun ledge = Boss("BearLedge", "wait 1.6;show;wait 0.8;show");
        Assert.Contains("enemy BearBossBody hp=2/2 bar=1.00 undead anim=idle at (0.0,4.5)", ledge.Show(0));
        Assert.Contains("enemy BearBossBody hp=2/2 bar=1.00 undead anim=down at (0.0,4.2)", ledge.Show(1));
        Assert.DoesNotContain("Hurt From", ledge.Out);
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
