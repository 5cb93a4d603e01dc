/// <summary>
/// Game-over panel for the DLC mode, opened by DLC_ShowGameOver. OnGameOver empties the progress
/// bar, parks the avatar at the left end, picks a hint from GetBestPercent and sets delay to 4.
/// Update then eases the bar and avatar toward that percent once half a second has passed. A tap
/// hides the panel, exits the DLC and dispatches DLC_ShowComplete, which DLCCompletePanel listens
/// for.
/// </summary>
public class DLCGameOver : Panel<DLCGameOver> {
    public UnityEngine.UI.Button tapButton;
    public UnityEngine.UI.Image progressBar;
    public UnityEngine.RectTransform avatar;
    public UnityEngine.UI.Text hintLabel;
    public UnityEngine.UI.Image lightImg;
    private float delay;

    public override void Init() {
        base.Init();
        gameObject.SetActive(false);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.DLC_ShowGameOver, new System.Action<GameEvent>(OnGameOver));
        gameObject.SetActive(false);
        EventTriggerListener.Get(tapButton.gameObject).onUp += OnTapPress;
    }

    private void OnTapPress(UnityEngine.GameObject go) {
        Hide();
        MonoSingleton<ProcedureManager>.GetInstance().ExitDLC();
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.DLC_ShowComplete);
    }

    private void OnDestroy() {
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.DLC_ShowGameOver, new System.Action<GameEvent>(OnGameOver));
        EventTriggerListener.Get(tapButton.gameObject).onUp -= OnTapPress;
    }

    private void Update() {
        delay -= UnityEngine.Time.deltaTime;
        // delay starts at 4, so easing begins 0.5 seconds after OnGameOver and continues on every
        // later frame.
        if(delay < 3.5f) {
            float percent = MonoSingleton<MiniGameManager>.GetInstance().GetBestPercent();
            // Each frame closes 4% of the gap, so the bar and the avatar glide toward their
            // targets.
            progressBar.fillAmount += (percent - progressBar.fillAmount) * 0.04f;
            float startX = -314;
            // The avatar track runs 628 units from x = -314 to 314, so a percent of 0.25 targets
            // -157.
            float targetX = startX + 628 * percent;
            UnityEngine.Vector2 target = new UnityEngine.Vector2(targetX, avatar.anchoredPosition.y);
            avatar.anchoredPosition += (target - avatar.anchoredPosition) * 0.04f;
        }
    }

    private void OnGameOver(GameEvent evt) {
        gameObject.SetActive(true);
        GetComponent<UnityEngine.Animator>().SetBool("Leave", false);
        progressBar.fillAmount = 0;
        float percent = MonoSingleton<MiniGameManager>.GetInstance().GetBestPercent();
        float startX = -314;
        // Below 0.5 shows DLC_text15 and 0.5 up to just under 1 shows DLC_text16; 1 or more shows
        // DLC_text17 and the light image.
        if(percent < 0.5f) {
            lightImg.gameObject.SetActive(false);
            hintLabel.text = Singleton<TextManager>.GetInstance().GetText("DLC_text15");
        } else if(percent >= 0.5f && percent < 1) {
            lightImg.gameObject.SetActive(false);
            hintLabel.text = Singleton<TextManager>.GetInstance().GetText("DLC_text16");
        } else {
            lightImg.gameObject.SetActive(true);
            hintLabel.text = Singleton<TextManager>.GetInstance().GetText("DLC_text17");
        }
        UnityEngine.Vector2 target = new UnityEngine.Vector2(startX, avatar.anchoredPosition.y);
        avatar.anchoredPosition = target;
        delay = 4;
    }
}
