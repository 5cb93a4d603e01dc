/*
 * Checks single rules of shared classes outside the host program: state switching, event dispatch,
 * counters, colour blends, a leaderboard row, saved status and a waypoint path. Each test builds
 * its objects with new GameObject and AddComponent and calls the methods directly. The assembly
 * attribute makes every test in the assembly run one at a time, because the test classes share
 * Singleton instances and PlayerPrefs keys.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CoreRulesTests
{
    /// <summary>
    /// Logs each enter and exit with the context it saw, so the test can check both the order of
    /// the calls and which context each call received.
    /// </summary>
    class First : State<First>
    {
        public List<string> log;
        public override void OnEnter(BaseState prev) { log.Add("enter First from " + (prev == null ? "none" : prev.GetType().Name) + " with " + context); }
        public override void OnExit(BaseState next) { log.Add("exit First with " + context); }
    }

    class Second : State<Second>
    {
        public List<string> log;
        /// <summary>
        /// Reads prev without a null check. The test only ever enters Second from First.
        /// </summary>
        public override void OnEnter(BaseState prev) { log.Add("enter Second from " + prev.GetType().Name); }
        public override void OnExit(BaseState next) { log.Add("exit Second"); }
    }

    [Fact]
    public void StateManagerExitsBeforeEnteringAndReentersOnlyForAnotherContext()
    {
        var log = new List<string>();
        var manager = new GameObject("states").AddComponent<StateManager>();
        manager.AddState(new First { log = log });
        manager.AddState(new Second { log = log });

        // Trace: the second "a" call logs nothing, since First is already current with that
        // context. "b" exits First and enters it again.
        manager.GoToState<First>("a");
        manager.GoToState<First>("a");
        manager.GoToState<First>("b");
        manager.GoToState<Second>();
        // An int that names no added state: Second exits, nothing is entered, and currentState
        // ends null.
        manager.GoToState(12345);

        Assert.Equal(new[] {
            "enter First from none with a",
            "exit First with a", "enter First from First with b",
            "exit First with b", "enter Second from First",
            "exit Second" }, log);
        Assert.Null(manager.currentState);
    }

    [Fact]
    public void GameEventSystemDispatchesInOrderKeepsOneEntryAndRemoves()
    {
        var events = new GameEventSystem();
        var calls = new List<string>();
        System.Action<GameEvent> a = e => calls.Add("a");
        System.Action<GameEvent> b = e => calls.Add("b");
        events.AddEventListener(SystemEventType.PauseGame, a);
        events.AddEventListener(SystemEventType.PauseGame, b);
        // Adding a again keeps a single entry but places it after b, so the first dispatch calls b
        // and then a.
        events.AddEventListener(SystemEventType.PauseGame, a);
        events.DispatchEvent(SystemEventType.PauseGame);
        events.RemoveEventListener(SystemEventType.PauseGame, b);
        events.DispatchEvent(SystemEventType.PauseGame);
        // No listener is registered for this type, so the dispatch adds nothing to calls.
        events.DispatchEvent(GameEventType.Part_L08_SmallBeeDead);
        System.Action<GameEvent> once = null;
        // Removing itself during dispatch must not skip b, which was added after it. The second
        // ResumeGame then calls only b.
        once = e => { calls.Add("once"); events.RemoveEventListener(SystemEventType.ResumeGame, once); };
        events.AddEventListener(SystemEventType.ResumeGame, once);
        events.AddEventListener(SystemEventType.ResumeGame, b);
        events.DispatchEvent(SystemEventType.ResumeGame);
        events.DispatchEvent(SystemEventType.ResumeGame);

        Assert.Equal(new[] { "b", "a", "a", "once", "b", "b" }, calls);
    }

    [Fact]
    public void CounterClampsWrapsAndExpires()
    {
        // Clamped: the two ticks land on the bounds, 0 and the length 1, and a counter at 1
        // reports expired.
        var clamped = new Counter(1f);
        clamped.Clamp();
        clamped.Tick(-0.5f);
        Assert.Equal(0f, clamped.duration);
        clamped.Tick(3f);
        Assert.Equal(1f, clamped.duration);
        Assert.True(clamped.IsExpired());

        var wrapped = new Counter(1f);
        // Wrapped: a tick of 1.25 on a length of 1 comes back as 0.25, which is not expired.
        wrapped.Wrap();
        wrapped.Tick(1.25f);
        Assert.Equal(0.25f, wrapped.duration, 3);
        Assert.False(wrapped.IsExpired());

        var plain = new Counter(1f);
        // Neither clamped nor wrapped: a negative tick alone makes IsExpired report true.
        plain.Tick(-0.1f);
        Assert.True(plain.IsExpired());
    }

    [Fact]
    public void AColourChangeBlendsAlongTheWholeListOfColours()
    {
        Color green = new Color(0f, 1f, 0f), blue = new Color(0f, 0f, 1f);
        // Four colours make three spans. For 0.5, 0.5 × 3 = 1.5 lands halfway along the second
        // span, green to blue, and 1 gives the last colour, white.
        var colors = new List<Color> { Color.red, green, blue, Color.white };
        var image = new GameObject("image").AddComponent<ImageColorChange>();
        image.render = image.gameObject.AddComponent<UnityEngine.UI.Image>();
        image.colors = colors;
        var sprite = new GameObject("sprite").AddComponent<SpriteColorChange>();
        sprite.render = sprite.gameObject.AddComponent<SpriteRenderer>();
        sprite.colors = colors;

        image.ChangeTo(0.5f);
        sprite.ChangeTo(0.5f);
        Assert.Equal(Color.Lerp(green, blue, 0.5f), image.render.color);
        Assert.Equal(Color.Lerp(green, blue, 0.5f), sprite.render.color);
        image.ChangeTo(1f);
        sprite.ChangeTo(1f);
        Assert.Equal(Color.white, image.render.color);
        Assert.Equal(Color.white, sprite.render.color);
    }

    [Fact]
    public void AReusedLeaderboardRowTakesItsNewTopThreeRankWhileItsPanelIsHidden()
    {
        var panel = new GameObject("panel");
        var item = new GameObject("item").AddComponent<LeaderBoardItem>();
        item.transform.SetParent(panel.transform, false);
        GameObject Child(string name, GameObject parent) { var c = new GameObject(name); c.transform.SetParent(parent.transform, false); return c; }
        item.empty = Child("empty", item.gameObject);
        item.selfBg = Child("selfBg", item.gameObject).AddComponent<UnityEngine.UI.Image>();
        item.scoreBg = Child("scoreBg", item.gameObject).AddComponent<UnityEngine.UI.Image>();
        item.topThreeIcon = Child("topThreeIcon", item.gameObject).AddComponent<UnityEngine.UI.Image>();
        var iconText = Child("rank", item.topThreeIcon.gameObject).AddComponent<UnityEngine.UI.Text>();
        item.rankLabel = Child("rankLabel", item.gameObject).AddComponent<UnityEngine.UI.Text>();
        item.playerLabel = Child("playerLabel", item.gameObject).AddComponent<UnityEngine.UI.Text>();
        item.scoreLabel = Child("scoreLabel", item.gameObject).AddComponent<UnityEngine.UI.Text>();

        // SetData's rank is 0-based, so rank 0 must show as "1" on the top-three icon, even while
        // the panel, and with it the row, is inactive.
        item.SetData("first", 2, 10, false);
        panel.SetActive(false);
        item.SetData("second", 0, 20, true);
        Assert.Equal("1", iconText.text);
    }

    [Fact]
    public void GameStatusSavedValuesSurviveALoadUnderTheirUniqueId()
    {
        // Keys are the unique id, a dot and the field name, as the read of player7.enemyKilled
        // shows.
        PlayerPrefs.SetString("UniqueID", "player7");
        var status = new GameStatus();
        status.Load();
        status.enemyKilled = 42;
        status.loopMode = 1;
        status.Save();

        var reloaded = new GameStatus();
        reloaded.Load();
        Assert.Equal(42, reloaded.enemyKilled);
        Assert.Equal(1, reloaded.loopMode);
        Assert.Equal(42, PlayerPrefs.GetInt("player7.enemyKilled"));

        // A new random id has no saved values: enemyKilled reloads as 0, while loopMode keeps 1.
        PlayerPrefs.SetString("UniqueID", "other" + System.Guid.NewGuid());
        reloaded.Load();
        Assert.Equal(0, reloaded.enemyKilled);
        Assert.Equal(1, reloaded.loopMode);
    }

    [Fact]
    public void AWayPointRefreshPlacesItsTargetWithThePathsOffset()
    {
        var path = new GameObject("path").AddComponent<CPC_WayPoint>();
        path.selectedCamera = new GameObject("rider").transform;
        path.points.Add(new CPC_Point { position = Vector3.zero });
        path.points.Add(new CPC_Point { position = new Vector3(4, 0, 0) });
        // Halfway between (0,0,0) and (4,0,0) is (2,0,0), and adding the offset (0,2,0) gives
        // (2,2,0).
        path.offset = new Vector3(0, 2, 0);
        path.Init();
        path.SetCurrentTimeInWaypoint(0.5f);
        path.RefreshTransform();
        Assert.Equal(new Vector3(2, 2, 0), path.selectedCamera.position);
    }
}
