using UnityEngine;

/// <summary>
/// The first run's tutorial and the one-off attack and swipe lessons. The first run starts behind
/// the loading screen (LoadingPanel waits for it): the first tap closes the loading screen and
/// shows the move hint, and after moveTaps more taps the tutorial is done. The attack lesson shows
/// while an enemy is in focus and is learned by hurting one; the swipe lesson is run by
/// MiniGameManager.
/// </summary>
public class TutorialManager : MonoSingleton<TutorialManager>
{
    enum Mode { None, Move, Attack, Swipe }

    [HideInInspector]
    public bool inTutorial;
    public int moveTaps = 5;
    Mode mode = Mode.None;
    int step;
    int taps;

    void Start()
    {
        // The same condition as LoadingPanel's tutorial layout, which stays up until the first step.
        if (Singleton<GameStatus>.GetInstance().tutorialDone == 0 && Singleton<GameStatus>.GetInstance().loopMode == 0)
        {
            mode = Mode.Move;
            step = 0;
            inTutorial = true;
        }
    }

    public void ProcessTap()
    {
        if (mode != Mode.Move)
        {
            return;
        }
        if (step == 0 || ++taps >= moveTaps)
        {
            ForwardStep();
        }
    }

    public void ForwardStep()
    {
        if (mode == Mode.Attack)
        {
            Singleton<GameStatus>.GetInstance().tutorialOnAttack = 1;
            Singleton<GameStatus>.GetInstance().Save();
            return;
        }
        if (mode != Mode.Move)
        {
            return;
        }
        step++;
        if (step == 1)
        {
            taps = 0;
            HideLoading();
            Panel<TutorialPanel>.GetInstance().Hide();
            Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ShowTutorialMove);
        }
        else
        {
            Singleton<GameStatus>.GetInstance().tutorialDone = 1;
            Singleton<GameStatus>.GetInstance().Save();
            EndTutorial();
        }
    }

    static void HideLoading()
    {
        if (Panel<LoadingPanel>.GetInstance() && Panel<LoadingPanel>.GetInstance().gameObject.activeInHierarchy)
        {
            Panel<LoadingPanel>.GetInstance().DoHide();
        }
    }

    /// <summary>
    /// Stops whatever lesson runs and takes its hints down. A first run that is stopped before it
    /// is done starts again on the next load.
    /// </summary>
    public void EndTutorial()
    {
        if (mode == Mode.Move)
        {
            if (step == 0)
            {
                HideLoading();
            }
            Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.HideTutorialMove);
        }
        else if (mode == Mode.Attack)
        {
            Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.HideTutorialAttack);
        }
        else if (mode == Mode.Swipe)
        {
            UnSwitchSwipeTutorial();
        }
        if (Panel<TutorialPanel>.GetInstance())
        {
            Panel<TutorialPanel>.GetInstance().Hide();
        }
        mode = Mode.None;
        inTutorial = false;
    }

    public void SwitchAttackTutorial(Transform target)
    {
        if (mode != Mode.None)
        {
            return;
        }
        mode = Mode.Attack;
        inTutorial = true;
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ShowTutorialAttack);
    }

    public void UnSwitchAttackTutorial()
    {
        if (mode != Mode.Attack)
        {
            return;
        }
        mode = Mode.None;
        inTutorial = false;
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.HideTutorialAttack);
    }

    public void SwitchSwipeTutorial()
    {
        if (mode != Mode.None)
        {
            return;
        }
        mode = Mode.Swipe;
        inTutorial = true;
        Panel<TutorialPanel>.GetInstance().Show();
        Panel<TutorialPanel>.GetInstance().Swipe();
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ShowTutorialSwipe);
    }

    public void UnSwitchSwipeTutorial()
    {
        if (mode != Mode.Swipe)
        {
            return;
        }
        mode = Mode.None;
        inTutorial = false;
        Panel<TutorialPanel>.GetInstance().Hide();
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.HideTutorialSwipe);
    }
}
