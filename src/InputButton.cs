/*
 * Handles the in-level touch controls and the energy bar. Start wires press, release and pause
 * callbacks on the two buttons through EventTriggerListener, and hides the energy widgets in
 * looped mode. A press forwards the tap to TutorialManager and Player and records where it began,
 * and the release compares the end position with that point to detect an upward swipe. Update
 * redraws the energy bar each frame from the Player's energy, exhaust and boost state, while
 * HideInput and ShowInput events toggle the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputButton : Panel<InputButton>
{
    [HideInInspector]
    public int tapCnt = 0;
    public Button pauseButton;
    public Button axisButton;

    public Image energyBar;
    public Image bgBar;
    public Image bgSubBar;
    public Image maskBar;
    public GameObject fullBar;

    public Text versionLabel;

    public RectTransform tapTutorial;
    public Image normalIcon;
    public Image exhastIcon;

    public GameObject iconRoot;

    public Color bgExhastColor;
    public Color bgNormalColor;
    public Color barLowBatteryColor;
    public Color barFullBatteryColor;
    public Color boostColor;

    private bool inTutorial = false;
    private bool isExhaust = false;

    private Vector3 tapPos = Vector3.zero;

    public override void Init()
    {
        base.Init();

        energyBar.color = barFullBatteryColor;
        fullBar.gameObject.SetActive(false);

        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.HideInput, Hide);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.ShowInput, Show);

        //关卡中不允许多个触碰点
        Input.multiTouchEnabled = false;
    }

    void OnTapRelease(GameObject go)
    {
        // Drag vector from the press point recorded in OnTapPress; z is dropped so only the
        // on-screen distance counts.
        Vector3 pos = Input.mousePosition - tapPos;
        pos.z = 0;

        // Scales the 150-pixel swipe threshold to the screen, with 1334 pixels of height as the
        // reference; e.g. a 667-pixel-tall screen gives factor 0.5 and a 75-pixel threshold.
        float factor = Screen.height / 1334f;

        // Only a long enough upward drag, and only in looped mode, passes the locked header's
        // position to MiniGameManager.FlyAt.
        if (pos.y > 0 && pos.magnitude >= 150 * factor && MonoSingleton<ProcedureManager>.GetInstance().looped)
        {
            MonoSingleton<MiniGameManager>.GetInstance().FlyAt(MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().transform.position);
        }
    }

    void Start()
    {
        EventTriggerListener.Get(axisButton.gameObject).onDown += OnTapPress;
        EventTriggerListener.Get(axisButton.gameObject).onUp += OnTapRelease;
        EventTriggerListener.Get(pauseButton.gameObject).onUp += OnTapPause;

        versionLabel.text = string.Empty;

        if (MonoSingleton<ProcedureManager>.GetInstance().looped==true)
        {
            //以下为无尽关隐藏黑色能量条
            energyBar.gameObject.SetActive(false);
            bgBar.gameObject.SetActive(false);
            maskBar.gameObject.SetActive(false);
            bgSubBar.gameObject.SetActive(false);
            iconRoot.gameObject.SetActive(false);
        }
        else
        {
            energyBar.gameObject.SetActive(true);
            bgBar.gameObject.SetActive(true);
            maskBar.gameObject.SetActive(true);
            bgSubBar.gameObject.SetActive(true);
            iconRoot.gameObject.SetActive(true);
        }

        

    }

    void OnDestroy()
    {
        EventTriggerListener.Get(axisButton.gameObject).onDown -= OnTapPress;
        EventTriggerListener.Get(axisButton.gameObject).onUp -= OnTapRelease;
        EventTriggerListener.Get(pauseButton.gameObject).onUp -= OnTapPause;

        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.HideInput, Hide);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.ShowInput, Show);
    }

    void OnTutorial(GameEvent obj)
    {
        inTutorial = true;
    }

    void Update()
    {
        // Energy below zero counts as zero, so the target fill never goes negative.
        float newEnergyPercent = Mathf.Max(0f, (float)MonoSingleton<Player>.GetInstance().energy) / MonoSingleton<Player>.GetInstance().maxEnergy;
        // Eases 30 percent of the remaining gap per frame instead of jumping; e.g. a fill of 0.5
        // heading to 1.0 becomes 0.65, then 0.755.
        energyBar.fillAmount += (newEnergyPercent - energyBar.fillAmount) * 0.3f;

        exhastIcon.gameObject.SetActive(MonoSingleton<Player>.GetInstance().isExhaust);
        normalIcon.gameObject.SetActive(!MonoSingleton<Player>.GetInstance().isExhaust);

        if (MonoSingleton<Player>.GetInstance().isExhaust)
        {
            // While exhausted, the eased value is overwritten with the exhaust percentage, so the
            // bar shows that instead of energy.
            energyBar.fillAmount = MonoSingleton<Player>.GetInstance().GetExhaustPercent();

            bgBar.color = bgExhastColor;
            energyBar.color = barLowBatteryColor;
           
            isExhaust = true;

            fullBar.gameObject.SetActive(false);
        }
        else 
        {
            // isExhaust still holds the previous frame's state here, so on the first frame after
            // exhaustion ends the bar snaps to full before easing resumes.
            if (isExhaust)
            {
                energyBar.fillAmount = 1f;
            }

            // During boost the full-bar object stands in for the energy bar.
            if (MonoSingleton<Player>.GetInstance().IsInBoost())
            {
                fullBar.gameObject.SetActive(true);
                energyBar.gameObject.SetActive(false);
            }
            else
            {
                fullBar.gameObject.SetActive(false);
                energyBar.gameObject.SetActive(true);

                bgBar.color = bgNormalColor;
                energyBar.color = barFullBatteryColor;
            }

            isExhaust = false;
        }
    }

    void ChangeIconAlpha(GameObject obj, byte alpha)
    {
        // Tints every child Image white with the given alpha byte, e.g. 128 for about half
        // opacity.
        Image[] images = obj.GetComponentsInChildren<Image>();
        if (images != null) 
        {
            for (int i = 0; i < images.Length; i++)
                images[i].color = new Color32(255, 255, 255, alpha);
        }
    }

    void OnTapPause(GameObject go)
    {
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.PauseGame);
    }

    void OnTapPress(GameObject go)
    {
        MonoSingleton<TutorialManager>.GetInstance().ProcessTap();

        MonoSingleton<Player>.GetInstance().Toggle();
        MonoSingleton<Player>.GetInstance().PressLocalAxis(MonoSingleton<Player>.GetInstance().localAxis);
        // Kept for OnTapRelease, which measures the swipe from this point.
        tapPos = Input.mousePosition;
        tapCnt++;

        if (Input.mousePosition.x < 150)
        {
            if (Input.mousePosition.y > Screen.height - 150)
            {
    
            }
        }
    }
}
