/// <summary>
/// Main-mode game-over panel, opened by the GameOver event. OnGameOver empties the bar, parks the
/// avatar at the left end, picks a hint from GetPercentDuringCamp, dispatches HideInput and sets
/// delay to 4. Update eases the bar and avatar toward that percent once under 3 seconds remain.
/// When the delay runs out, Update sets the animator's Leave flag, dispatches HideHitpoint and
/// HideFood, and reloads the run.
/// </summary>
public class GameOverPanel : Panel<GameOverPanel> {
    public UnityEngine.UI.Button tapButton;
    public UnityEngine.UI.Image progressBar;
    public UnityEngine.RectTransform avatar;
    public UnityEngine.UI.Text hintLabel;
    private float delay;

    public override void Init() {
        base.Init();
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.GameOver, new System.Action<GameEvent>(OnGameOver));
        gameObject.SetActive(false);
        EventTriggerListener.Get(tapButton.gameObject).onDown += OnTapPress;
    }

    private void OnTapPress(UnityEngine.GameObject go) {
    }

    private void OnDestroy() {
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.GameOver, new System.Action<GameEvent>(OnGameOver));
        EventTriggerListener.Get(tapButton.gameObject).onDown -= OnTapPress;
    }

    private void Update() {
        delay -= UnityEngine.Time.deltaTime;
        if (delay < 0)
        {
            GetComponent<UnityEngine.Animator>().SetBool("Leave", true);
            // Setting delay to float.MaxValue keeps it from dropping below zero again, so the
            // leave and the reload run once per game over.
            delay = float.MaxValue;
            // HideHitpoint is the event on which FoodPanel deactivates itself.
            Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.HideHitpoint);
            Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.HideFood);
            MonoSingleton<ProcedureManager>.GetInstance().Reload();
        }
        else if(delay < 3)
        {
        
            float percent = MonoSingleton<ProcedureManager>.GetInstance().GetPercentDuringCamp();
            progressBar.fillAmount += (percent - progressBar.fillAmount) * 0.04f;
            float startX = -314;
            // The track runs 628 units from x = -314, so a percent of 0.5 targets x = 0; both the
            // bar and the avatar close 4% of their gap each frame.
            float targetX = startX + 628 * percent;
            UnityEngine.Vector2 target = new UnityEngine.Vector2(targetX, avatar.anchoredPosition.y);
            avatar.anchoredPosition += (target - avatar.anchoredPosition) * 0.04f;
        }
    }

    private void OnGameOver(GameEvent evt) {
        gameObject.SetActive(true);
        GetComponent<UnityEngine.Animator>().SetBool("Leave", false);
        progressBar.fillAmount = 0;
        float percent = MonoSingleton<ProcedureManager>.GetInstance().GetPercentDuringCamp();
        // Below 0.5 shows text_055, 0.5 up to just under 0.8 shows text_056, and anything higher
        // shows text_057.
        if(percent < 0.5f) {
            hintLabel.text = Singleton<TextManager>.GetInstance().GetText("text_055");
        } else  if(percent >= 0.5f && percent < 0.8f){
            hintLabel.text = Singleton<TextManager>.GetInstance().GetText("text_056");
        } else {
            hintLabel.text = Singleton<TextManager>.GetInstance().GetText("text_057");
        }
        float startX = -314;
        UnityEngine.Vector2 target = new UnityEngine.Vector2(startX, avatar.anchoredPosition.y);
        avatar.anchoredPosition = target;

        // Hide Input
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.HideInput);

        delay = 4;
    }
}
