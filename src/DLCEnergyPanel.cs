/// <summary>
/// Shows the skate energy gauge, which charges up to three levels counted by
/// MiniGameManager.skateCount. Each level has two bars: readyProgress fills over the first 10% of
/// GetSkatePercent, and progress eases through the remaining 90%. Every frame, Update sets the full
/// bars, counter icon, outline glow colour and max effect from the level. OnSkate spends a level by
/// flying at the player's locked header, or toggles the player when no level is stored. Start shows
/// the panel only in looped mode.
/// </summary>
public class DLCEnergyPanel : Panel<DLCEnergyPanel> {
    public UnityEngine.UI.Image readyProgress1;
    public UnityEngine.UI.Image readyProgress2;
    public UnityEngine.UI.Image readyProgress3;
    public UnityEngine.UI.Image progress1;
    public UnityEngine.UI.Image progress2;
    public UnityEngine.UI.Image progress3;
    public UnityEngine.UI.Button skateBtn;
    public UnityEngine.UI.Image outlineBody;
    public UnityEngine.UI.Image outlineCircle;
    public UnityEngine.UI.Image fullIndicator;
    public UnityEngine.UI.Image cnt1;
    public UnityEngine.UI.Image cnt2;
    public UnityEngine.UI.Image cnt3;
    public UnityEngine.GameObject maxEffect;
    public UnityEngine.Color grade1Color;
    public UnityEngine.Color grade2Color;
    public UnityEngine.Color grade3Color;
    public UnityEngine.Color normalOutlineColor;
    public UnityEngine.Color fullOutlineColor;

    /// <summary>
    /// Outline component on outlineBody, cached in Init; Update turns it on with the colour of the
    /// highest level reached and turns it off at level 0.
    /// </summary>
    private UnityEngine.UI.Outline outlineEffect;

    public override void Init() {
        base.Init();
        EventTriggerListener.Get(skateBtn.gameObject).onUp += OnSkate;
        // Each bar and its ready image share the colour of their level; the ready images start
        // empty.
        progress1.color = grade1Color;
        progress2.color = grade2Color;
        progress3.color = grade3Color;
        readyProgress1.color = grade1Color;
        readyProgress2.color = grade2Color;
        readyProgress3.color = grade3Color;
        readyProgress1.fillAmount = 0;
        readyProgress2.fillAmount = 0;
        readyProgress3.fillAmount = 0;
        outlineEffect = outlineBody.GetComponent<UnityEngine.UI.Outline>();
        maxEffect.gameObject.SetActive(false);
    }

    private void Start() {
        gameObject.SetActive(MonoSingleton<ProcedureManager>.GetInstance().looped);
    }

    private void OnSkate(UnityEngine.GameObject go) {
        if(MonoSingleton<MiniGameManager>.GetInstance().skateCount > 0) {
            MonoSingleton<MiniGameManager>.GetInstance().FlyAt(MonoSingleton<Player>.GetInstance().
                GetLockedHeader<Header>().transform.position);
            if(MonoSingleton<MiniGameManager>.GetInstance().skateCount < 3) {
                // These checks read the count after FlyAt: below 3 empties progress3 and below 2
                // empties progress2, so the bar that Update eases next refills from 0 instead of
                // draining down from full.
                progress3.fillAmount = 0;
            }
            if(MonoSingleton<MiniGameManager>.GetInstance().skateCount < 2) {
                progress2.fillAmount = 0;
            }
        } else {
            MonoSingleton<Player>.GetInstance().Toggle();
            MonoSingleton<Player>.GetInstance().PressLocalAxis(MonoSingleton<Player>.GetInstance().localAxis);
        }
    }

    /// <summary>
    /// The level blocks run in order, so the highest reached level sets the counter icon and
    /// outline colour last. progress and readyProgress pick the bars still charging: level 0 fills
    /// bar 1, level 1 bar 2, level 2 bar 3, level 3 none.
    /// </summary>
    private void Update() {
        UnityEngine.UI.Image progress = null;
        UnityEngine.UI.Image readyProgress = null;
        int level = MonoSingleton<MiniGameManager>.GetInstance().skateCount;
        if(level >= 1) {
            progress1.fillAmount = 1;
            readyProgress1.fillAmount = 1;
            cnt1.gameObject.SetActive(true);
            cnt2.gameObject.SetActive(false);
            cnt3.gameObject.SetActive(false);
            if(!outlineEffect.enabled) {
                outlineEffect.enabled = true;
            }
            outlineEffect.effectColor = grade1Color;
        } else {
            progress = progress1;
            readyProgress = readyProgress1;
            progress2.fillAmount = 0;
            progress3.fillAmount = 0;
            readyProgress2.fillAmount = 0;
            readyProgress3.fillAmount = 0;
            // At level 0 the glow is off and no counter icon shows.
            outlineEffect.enabled = false;
            cnt1.gameObject.SetActive(false);
            cnt2.gameObject.SetActive(false);
            cnt3.gameObject.SetActive(false);
        }
        if(level >= 2) {
            progress2.fillAmount = 1;
            readyProgress2.fillAmount = 1;
            cnt2.gameObject.SetActive(true);
            cnt1.gameObject.SetActive(false);
            cnt3.gameObject.SetActive(false);
            if(!outlineEffect.enabled) {
                outlineEffect.enabled = true;
            }
            outlineEffect.effectColor = grade2Color;
        } else {
            // Inside this branch level is already below 2, so this test selects level 1 only; at
            // level 0 progress stays on bar 1 from the block above.
            if(level < 2 && level >= 1) {
                progress = progress2;
                readyProgress = readyProgress2;
            }
            progress3.fillAmount = 0;
            readyProgress3.fillAmount = 0;
        }
        if(level >= 3) {
            progress3.fillAmount = 1;
            readyProgress3.fillAmount = 1;
            cnt3.gameObject.SetActive(true);
            cnt2.gameObject.SetActive(false);
            cnt1.gameObject.SetActive(false);
            if(!outlineEffect.enabled) {
                outlineEffect.enabled = true;
            }
            outlineEffect.effectColor = grade3Color;
            // Below level 3 the indicator is switched off on every frame in the else branch.
            if(!fullIndicator.gameObject.activeInHierarchy) {
                fullIndicator.gameObject.SetActive(true);
            }
        } else {
            if(level < 3 && level >= 2) {
                progress = progress3;
                readyProgress = readyProgress3;
            }
            fullIndicator.gameObject.SetActive(false);
        }
        float value = MonoSingleton<MiniGameManager>.GetInstance().GetSkatePercent();
        // The first 10% of the percent fills the ready bar, so 0.05 gives 0.5. The rest is
        // rescaled to 0 to 1 for the main bar, so 0.55 gives (0.55 - 0.1) / 0.9 = 0.5, and
        // anything below 0.1 gives 0.
        float rate = 0.1f;
        if(readyProgress != null) {
            readyProgress.fillAmount = (value >= rate) ? 1.0f : (value / rate);
        }
        if(value >= rate) {
            value = (value - rate) / (1 - rate);
        } else {
            value = 0;
        }
        if(progress != null) {
            // Closes 30% of the remaining gap each frame, so the fill eases rather than jumps:
            // from 0 toward 1 it reads 0.3, then 0.51, then 0.657.
            progress.fillAmount += (value - progress.fillAmount) * 0.3f;
        }
        if(level >= 3) {
            outlineBody.color = outlineCircle.color = fullOutlineColor;
            maxEffect.gameObject.SetActive(true);
        } else {
            outlineBody.color = outlineCircle.color = normalOutlineColor;
            maxEffect.gameObject.SetActive(false);
        }
    }

    private void OnDestroy() {
        EventTriggerListener.Get(skateBtn.gameObject).onUp -= OnSkate;
    }
}
