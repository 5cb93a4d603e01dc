/*
 * Keeps a pool of rows cloned from one template and reuses them in two modes: timed unlock prompts
 * and the full list. Each row has a timer at the same index in timers, and Row grows both lists
 * together so the indices stay aligned. The listing flag makes DisplayPrompt and Update ignore the
 * prompt path while the list is open. Hide clears that flag and deactivates every row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Achievement screen. DisplayPrompt pops a row for an unlock that leaves after promptTime seconds
/// (grade -1 a story chapter, -2 the DLC); ShowAchievement lists every achievement, completed ones
/// with their grade and locked ones without, until closed.
/// </summary>
public class AchievementPrompt : Panel<AchievementPrompt>
{
    /// <summary>
    /// Template row. It is kept inactive, and each clone is made under the template's own parent.
    /// </summary>
    public PromptItem promptItem;
    public Button closeBtn;
    public Text countLabel;
    public float promptTime = 2.5f;
    [HideInInspector]
    public bool listing;
    /// <summary>
    /// rows and timers are parallel lists: timers[i] holds the seconds left for rows[i] while that
    /// row is a prompt.
    /// </summary>
    List<PromptItem> rows = new List<PromptItem>();
    List<float> timers = new List<float>();

    public override void Init()
    {
        base.Init();
        gameObject.SetActive(false);
        promptItem.gameObject.SetActive(false);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.ShowAchievement, OnShowAchievement);
        EventTriggerListener.Get(closeBtn.gameObject).onUp += Hide;
    }

    void OnDestroy()
    {
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.ShowAchievement, OnShowAchievement);
        EventTriggerListener.Get(closeBtn.gameObject).onUp -= Hide;
    }

    /// <summary>
    /// Returns row i, cloning the template until the pool has i+1 entries. For example, with
    /// rows.Count 2 and i 4, three clones are added. The returned row is always activated.
    /// </summary>
    PromptItem Row(int i)
    {
        while (rows.Count <= i)
        {
            rows.Add(Instantiate(promptItem.gameObject, promptItem.transform.parent).GetComponent<PromptItem>());
            timers.Add(0);
        }
        rows[i].gameObject.SetActive(true);
        return rows[i];
    }

    void Clear()
    {
        for (int i = 0; i < rows.Count; i++)
        {
            rows[i].gameObject.SetActive(false);
        }
    }

    void OnShowAchievement(GameEvent evt)
    {
        Clear();
        listing = true;
        List<Achievement> achievements = Singleton<AchievementManager>.GetInstance().achievements;
        for (int i = 0; i < achievements.Count; i++)
        {
            // Completed achievements pass their difficulty as the grade, and locked ones pass -3.
            Row(i).SetData(Singleton<TextManager>.GetInstance().GetText(achievements[i].title), achievements[i].IsComplete() ? achievements[i].difficulty : -3);
        }
        if (countLabel)
        {
            countLabel.text = Singleton<AchievementManager>.GetInstance().GetCompletedAchievementCnt() + "/" + achievements.Count;
        }
        // The close button only shows in list mode; DisplayPrompt hides it.
        closeBtn.gameObject.SetActive(true);
        Show();
    }

    /// <summary>
    /// Returns the first inactive row's index, or rows.Count when every row is busy, which makes
    /// Row clone a new one.
    /// </summary>
    int FreeRow()
    {
        for (int i = 0; i < rows.Count; i++)
        {
            if (!rows[i].gameObject.activeSelf)
            {
                return i;
            }
        }
        return rows.Count;
    }

    public void DisplayPrompt(int grade, string key)
    {
        if (listing)
        {
            return;
        }
        PromptItem row = Row(FreeRow());
        // IndexOf returns the same index that FreeRow chose, so the timer that is set is this
        // row's own.
        timers[rows.IndexOf(row)] = promptTime;
        row.SetData(Singleton<TextManager>.GetInstance().GetText(key), grade);
        // Moving the row last places the newest prompt after the older ones among its siblings.
        row.transform.SetAsLastSibling();
        if (countLabel)
        {
            // Prompts show no count, so any "done/total" text left over from the list is blanked.
            countLabel.text = string.Empty;
        }
        closeBtn.gameObject.SetActive(false);
        Show();
    }

    void Update()
    {
        if (listing)
        {
            return;
        }
        bool any = false;
        // Only active rows count down. A row whose timer reaches zero is hidden, and once no row
        // is left the panel hides. For example, two 2.5 s prompts started 1 s apart vanish at 2.5
        // s and 3.5 s, and the panel hides then.
        for (int i = 0; i < rows.Count; i++)
        {
            if (!rows[i].gameObject.activeSelf)
            {
                continue;
            }
            timers[i] -= Time.deltaTime;
            if (timers[i] <= 0)
            {
                rows[i].gameObject.SetActive(false);
            }
            else
            {
                any = true;
            }
        }
        if (!any)
        {
            Hide();
        }
    }

    /// <summary>
    /// Leaving either mode resets listing and deactivates all rows, so the next prompt starts again
    /// from row 0.
    /// </summary>
    public override void Hide()
    {
        listing = false;
        Clear();
        base.Hide();
    }
}
