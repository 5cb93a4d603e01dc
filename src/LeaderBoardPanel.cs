/*
 * Both events lead into Display with a title key, a rank and a score. The story board always
 * passes rank 0; the loop board passes the login rank floored at 0. Display opens the panel first,
 * then fills the first item with the player's name and empties the rest. An empty or null display
 * name falls back to the localized LEADERBOARD_YOU text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Leaderboard of the story (ShowLeaderBoard) or of the loop mode (ShowDLCLeaderBoard). The sign-in
/// service keeps no remote board here, so only the player's own best is ranked and the other rows
/// stay empty.
/// </summary>
public class LeaderBoardPanel : Panel<LeaderBoardPanel>
{
    public List<LeaderBoardItem> items = new List<LeaderBoardItem>();
    public Text titleLabel;
    public Button closeBtn;

    public override void Init()
    {
        base.Init();
        gameObject.SetActive(false);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.ShowLeaderBoard, OnShowStory);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.ShowDLCLeaderBoard, OnShowDLC);
        EventTriggerListener.Get(closeBtn.gameObject).onUp += Hide;
    }

    void OnDestroy()
    {
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.ShowLeaderBoard, OnShowStory);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.ShowDLCLeaderBoard, OnShowDLC);
        EventTriggerListener.Get(closeBtn.gameObject).onUp -= Hide;
    }

    void OnShowStory(GameEvent evt)
    {
        Display("LEADERBOARD_TITLE", 0, Singleton<GameStatus>.GetInstance().bestScore);
    }

    void OnShowDLC(GameEvent evt)
    {
        // A negative DLC_Position, such as -1, becomes rank 0, the same rank the story board uses.
        Display("DLC_LEADERBOARD_TITLE", Mathf.Max(0, Singleton<LoginManager>.GetInstance().DLC_Position), Singleton<GameStatus>.GetInstance().dlcBestScore);
    }

    void Display(string title, int rank, int score)
    {
        // Show runs before any label is set, so the panel opens even when items is empty.
        Show();
        if (titleLabel)
        {
            titleLabel.text = Singleton<TextManager>.GetInstance().GetText(title);
        }
        string name = Singleton<GameStatus>.GetInstance().playerDisplayName;
        if (string.IsNullOrEmpty(name))
        {
            name = Singleton<TextManager>.GetInstance().GetText("LEADERBOARD_YOU");
        }
        // Every item is rewritten on each display, so rows from the other board never remain. Only
        // item 0 ever holds data.
        for (int i = 0; i < items.Count; i++)
        {
            if (i == 0)
            {
                items[i].SetData(name, rank, score, true);
            }
            else
            {
                items[i].SetEmpty();
            }
        }
    }
}
