/*
 * Fills the camp screen from the record at ProcedureManager's last record index and from the total
 * score for that same index. Init registers the show and hide events and both buttons, and
 * OnDestroy removes them all again. Continue saves the player and the procedure before reloading.
 * The shop button only dispatches ShowShop and leaves this panel as it is.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Camp screen after a stretch: the food, time and score recorded for the camp and the run's
/// total. fromUI marks a return from the shop, which shows it again without replaying the fanfare.
/// Continue reloads the level at the camp; the shop opens over it.
/// </summary>
public class CompletePanel : Panel<CompletePanel>
{
    [HideInInspector]
    public bool fromUI;
    public Text foodValue;
    public Text timeValue;
    public Text scoreValue;
    public Text totalValue;
    public Button continueBtn;
    public Button shopBtn;

    public override void Init()
    {
        base.Init();
        gameObject.SetActive(false);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.ShowComplete, Show);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.HideComplete, Hide);
        EventTriggerListener.Get(continueBtn.gameObject).onUp += OnContinue;
        EventTriggerListener.Get(shopBtn.gameObject).onUp += OnShop;
    }

    void OnDestroy()
    {
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.ShowComplete, Show);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.HideComplete, Hide);
        EventTriggerListener.Get(continueBtn.gameObject).onUp -= OnContinue;
        EventTriggerListener.Get(shopBtn.gameObject).onUp -= OnShop;
    }

    public override void Show()
    {
        base.Show();
        // Input is hidden while this panel is up, before any values are filled.
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.HideInput);
        int seq = MonoSingleton<ProcedureManager>.GetInstance().GetLastRecordIndex();
        Record record = MonoSingleton<PlayerRecord>.GetInstance().GetRecord(seq);
        // When there is no record, the three record fields keep their previous text, but the total
        // is still set.
        if (record != null)
        {
            foodValue.text = record.food.ToString();
            // time is divided by 100 to get seconds. For example, 12345 gives 123 seconds, which
            // shows as "2:03".
            int seconds = record.time / 100;
            timeValue.text = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
            scoreValue.text = record.score.ToString();
        }
        totalValue.text = MonoSingleton<PlayerRecord>.GetInstance().GetTotalScore(seq).ToString();
        // fromUI is cleared after every show, so only the show right after it was set skips the
        // music switch.
        if (!fromUI)
        {
            MonoSingleton<SoundManager>.GetInstance().SwitchBgm("Menu");
        }
        fromUI = false;
    }

    void OnContinue(GameObject go)
    {
        MonoSingleton<SoundManager>.GetInstance().PlayUIConfirm();
        // The order is: hide, save player, save procedure, dispatch LoadingStart, then Reload.
        // Both saves are written before the level reloads.
        Hide();
        MonoSingleton<Player>.GetInstance().Save();
        MonoSingleton<ProcedureManager>.GetInstance().Save();
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(new GameEvent(SystemEventType.LoadingStart));
        MonoSingleton<ProcedureManager>.GetInstance().Reload();
    }

    void OnShop(GameObject go)
    {
        MonoSingleton<SoundManager>.GetInstance().PlayUIClick();
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ShowShop);
    }
}
