/*
 * Keeps a results panel hidden until the GameWin event calls Show, which hides input, saves
 * progress, fills the total, best and time texts and switches the music. Init must run first, as
 * it hooks both the event and the exit button; OnDestroy unhooks both so nothing calls into a
 * destroyed panel. Exit plays a click, hides the panel and loads scene 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// End screen of the story, shown on GameWin: the run's total and best score and the time played.
/// Exit saves and goes back to the menu.
/// </summary>
public class WinPanel : Panel<WinPanel>
{
    public Text totalValue;
    public Text bestValue;
    public Text timeValue;
    public Button exitBtn;

    public override void Init()
    {
        base.Init();
        gameObject.SetActive(false);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.GameWin, Show);
        EventTriggerListener.Get(exitBtn.gameObject).onUp += OnExit;
    }

    void OnDestroy()
    {
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.GameWin, Show);
        EventTriggerListener.Get(exitBtn.gameObject).onUp -= OnExit;
    }

    public override void Show()
    {
        base.Show();
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.HideInput);
        MonoSingleton<ProcedureManager>.GetInstance().Save();
        int seq = MonoSingleton<ProcedureManager>.GetInstance().GetLastRecordIndex();
        totalValue.text = MonoSingleton<PlayerRecord>.GetInstance().GetTotalScore(seq).ToString();
        bestValue.text = Singleton<GameStatus>.GetInstance().bestScore.ToString();
        int seconds = (int)Singleton<GameStatus>.GetInstance().playTime;
        // For 3725 seconds the text reads 1:02:05: 3725 / 3600 = 1, 3725 / 60 % 60 = 2, 3725 % 60
        // = 5.
        timeValue.text = string.Format("{0}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
        MonoSingleton<SoundManager>.GetInstance().SwitchBgm("Success");
    }

    void OnExit(GameObject go)
    {
        MonoSingleton<SoundManager>.GetInstance().PlayUIClick();
        Hide();
        SceneManager.LoadScene(1);
    }
}
