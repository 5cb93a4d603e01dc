using UnityEngine;

/// <summary>
/// Holds the UI camera and the world-UI switch, and lets the back key close the topmost dialog or
/// pop-up panel. The complete, shop, game-over and win screens are left to their own back handling.
/// </summary>
public class UIManager : MonoSingleton<UIManager>
{
    public bool showUI = true;
    public Camera uiCamera;

    public override void Init()
    {
        base.Init();
        if (uiCamera == null)
        {
            uiCamera = GetComponentInChildren<Camera>();
        }
    }

    static bool Open(Component c)
    {
        return c != null && c.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// A two-choice dialog is answered with its cancel button, so its cancel callback runs; a
    /// one-choice dialog is only closed.
    /// </summary>
    static void Cancel(GameObject box, UnityEngine.UI.Button cancel)
    {
        if (cancel.gameObject.activeInHierarchy && EventTriggerListener.Get(cancel.gameObject).onDown != null)
            EventTriggerListener.Get(cancel.gameObject).onDown(cancel.gameObject);
        else
            box.SetActive(false);
    }

    public static bool ProcessExit()
    {
        MessageLocationDialog location = MonoSingleton<MessageLocationDialog>.GetInstance();
        if (Open(location))
        {
            location.Hide();
            return true;
        }
        MessageBox box = MonoSingleton<MessageBox>.GetInstance();
        if (Open(box))
        {
            Cancel(box.gameObject, box.cancelBtn);
            return true;
        }
        MessageScrollingBox scrolling = MonoSingleton<MessageScrollingBox>.GetInstance();
        if (Open(scrolling))
        {
            Cancel(scrolling.gameObject, scrolling.cancelBtn);
            return true;
        }
        if (Open(Panel<MaxPanel>.GetInstance()))
        {
            Panel<MaxPanel>.GetInstance().Hide();
            return true;
        }
        if (Open(Panel<PausePanel>.GetInstance()))
        {
            Singleton<GameFrameWork>.GetInstance().ResumeGame();
            Panel<PausePanel>.GetInstance().Hide();
            return true;
        }
        if (Open(Panel<OptionPanel>.GetInstance()))
        {
            Panel<OptionPanel>.GetInstance().Hide();
            return true;
        }
        if (Open(Panel<StoryPanel>.GetInstance()))
        {
            Panel<StoryPanel>.GetInstance().Hide();
            return true;
        }
        if (Open(Panel<AchievementPrompt>.GetInstance()) && Panel<AchievementPrompt>.GetInstance().listing)
        {
            Panel<AchievementPrompt>.GetInstance().Hide();
            return true;
        }
        // In play an open leaderboard belongs to the end screens, whose back key asks to quit.
        if (Open(Panel<LeaderBoardPanel>.GetInstance()) && Panel<LaunchPanel>.GetInstance() != null)
        {
            Panel<LeaderBoardPanel>.GetInstance().Hide();
            return true;
        }
        return false;
    }
}
