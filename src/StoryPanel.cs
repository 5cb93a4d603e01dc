/*
 * Shows story chapters unlocked by beaten bosses. Check takes the finished boss count, preferring
 * 4 minus the remaining bosses when a ProcedureManager exists, and writes it back to GameStatus.
 * On BossClear, a prompt announces a new chapter when the stored unlocked count lags behind. A DLC
 * prompt follows when exactly one boss is beaten. Show reveals the chapters, scrolls to the newest
 * one if it is new, then stores the count and saves it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class StoryPanel : Panel<StoryPanel>
{
    public Button skipBtn;
    public ScrollRect scrollRect;
    private int bossCnt;
    private int storyCnt;
    public List<Animator> section = new List<Animator>();
    public List<GameObject> unlocked = new List<GameObject>();

    public override void Init()
    {
        base.Init();
        for (int i = 0; i < section.Count; i++)
        {
            section[i].gameObject.SetActive(false);
        }
        gameObject.SetActive(false);
        GameEventSystem.GetInstance().AddEventListener(SystemEventType.ShowStory, Show);
        GameEventSystem.GetInstance().AddEventListener(SystemEventType.HideStory, Hide);
        GameEventSystem.GetInstance().AddEventListener(SystemEventType.BossClear, CheckBoss);
        EventTriggerListener.Get(skipBtn.gameObject).onUp += Hide;
        Check();
    }

    public void CheckBoss(GameEvent evt)
    {
        Check();
        if(HasNew())
        {
            Panel<AchievementPrompt>.GetInstance().DisplayPrompt(-1, "text_084");
            if(HasUnlockDLC())
            {
                Panel<AchievementPrompt>.GetInstance().DisplayPrompt(-2, "DLC_text18");
            }
        }
    }

    public void Check()
    {
        bossCnt = GameStatus.GetInstance().finishedBossCnt;
        storyCnt = GameStatus.GetInstance().storyUnlockedCnt;
        if(ProcedureManager.GetInstance())
        {
            // With one boss remaining, bossCnt is 3.
            bossCnt = 4 - ProcedureManager.GetInstance().GetRemainBossCnt();
        }
        GameStatus.GetInstance().finishedBossCnt = bossCnt;
    }

    public bool HasNew() 
    {
        // This stays true until Show stores bossCnt into storyUnlockedCnt.
        return storyCnt < bossCnt;
    }

    public bool HasUnlockDLC()
    {
        return bossCnt == 1;
    }

    public void OnDestroy()
    {
        GameEventSystem.GetInstance().RemoveEventListener(SystemEventType.BossClear, CheckBoss);
        GameEventSystem.GetInstance().RemoveEventListener(SystemEventType.ShowStory, Show);
        GameEventSystem.GetInstance().RemoveEventListener(SystemEventType.HideStory, Hide);
        EventTriggerListener.Get(skipBtn.gameObject).onUp -= Hide;
    }

    public override void Show()
    {
        base.Show();
        Check();
        bool tutorial = GameStatus.GetInstance().tutorialDone == 1 || bossCnt > 0;
        section[0].gameObject.SetActive(tutorial);
        // Section 0 needs the tutorial done or a boss beaten. Section 0 and unlocked[0] are never
        // shown together.
        if(tutorial) section[0].SetBool("IsEnd", true);
        unlocked[0].gameObject.SetActive(!tutorial);
        for (int i = 1; i < section.Count; i++)
        {
            section[i].gameObject.SetActive(i <= bossCnt);
            unlocked[i].gameObject.SetActive(false);
            // A new chapter gets IsEnd false so its animation plays from the start. Earlier
            // reached sections get IsEnd true.
            if(HasNew() && (i == bossCnt))
            {
                section[i].SetBool("IsEnd", false);
            }
            else if(i <= bossCnt)
            {
                section[i].SetBool("IsEnd",true);
            }
        }
        // Layout is forced before and after setting the scroll position. 0 is the bottom, where a
        // new chapter is, and 1 is the top.
        Canvas.ForceUpdateCanvases();
        if(HasNew())
        {
            scrollRect.verticalNormalizedPosition = 0f;
        }
        else
        {
            scrollRect.verticalNormalizedPosition = 1f;
        }
        Canvas.ForceUpdateCanvases();

        for (int i = 1; i < section.Count; i++)
        {
            // Overlays for sections past bossCnt appear only after scrolling is done.
            unlocked[i].gameObject.SetActive(i > bossCnt);
        }
        // After this save, HasNew stays false until another boss is cleared.
        GameStatus.GetInstance().storyUnlockedCnt = bossCnt;
        GameStatus.GetInstance().Save();
    }

}
