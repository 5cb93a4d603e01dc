/*
 * Drives the title screen: it hooks every menu button to a handler, puts most actions behind a
 * chain of consent dialogs, and switches the menu between a normal mode and a loop mode kept in
 * GameStatus.loopMode (0 or 1). Start subscribes the handlers and reads saved flags, and Init
 * hides the play buttons. OnZoom then reveals the button group that fits the player and the mode,
 * and OnZoomOut hides it again. Switching modes sets loopMode, repaints the background and starts
 * a timed slide that Update advances each frame through UpdateTransPosition. Starting play either
 * opens the comic or loads scene index 2 after a short delay, and login events bring the panel
 * back in line through UpdateLoginState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class LaunchPanel : Panel<LaunchPanel>
{
	public Button zoomIn;
	public Button logo;

    public Button startBtn;
    public Button continueBtn;
    public Button restartBtn;
    public Button achievementBtn;
    public Button rankBtn;
    public Button optionBtn;
    public Button storyBtn;
    public Button loginQQ;
    public Button loginWechat;
    public Button loginVisitor;
    public Button dlcBtn;
    public Button changeDLCBtn;
    public Button changeNormalBtn;
    public Toggle agreeToggle;
    public RectTransform dlcTerms;
    public RectTransform agreeTerms;
    public ExText agreeLabel;
    public Image newStoryIndicator;
    public Image dlcLockIcon;
    public Image dlcNewerIcon;

    /// <summary>
    /// Set by _LoadGame and reset only in Start. While it is true, OnRestart ignores clicks, so a
    /// restart confirmation cannot open during a scene load.
    /// </summary>
    private bool isLoading = false;

    /// <summary>
    /// True while the menu is zoomed in. OnZoom and OnZoomOut use it to ignore repeated clicks, and
    /// UpdateButtonState does nothing while it is false.
    /// </summary>
    private bool zoom;

    /// <summary>
    /// A player whose playerVisitIndex is 0 gets the start group instead of the continue and
    /// restart groups.
    /// </summary>
    private bool isNewPlayer = false;
    /// <summary>
    /// The scene object named "Bg", looked up once in Start. It may stay null, and then
    /// UpdateBackground does nothing.
    /// </summary>
    private GameObject bg = null;

    private string SE_start = "Play_UI_Click_Start";
    public string SE_logo = "ClickLogo";

    /// <summary>
    /// Offset of the restart group from the continue group as laid out in the scene.
    /// UpdateTransPosition uses it to move restart together with continue without losing their
    /// spacing.
    /// </summary>
    private Vector2 restartOffset = Vector2.zero;

    /// <summary>
    /// Only one of these is set at a time by the mode switches. Update ticks the counter only while
    /// either is true and clears both when it expires.
    /// </summary>
    private bool transToDLC = false;
    private bool transToNormal = false;
    /// <summary>
    /// Shared by both slide directions. It is created with 0.7 and advanced by Time.deltaTime in
    /// Update, and its Percent feeds the easing in UpdateTransPosition.
    /// </summary>
    private Counter transCounter = new Counter(0.7f);

    /// <summary>
    /// Background scroll speed as found in Start. UpdateBackground scales from this saved value, so
    /// repeated mode switches do not stack the 1.5 factor.
    /// </summary>
    private Vector2 originalUVSpeed = Vector2.zero;

    /// <summary>
    /// Every button reacts on pointer up through EventTriggerListener rather than Button.onClick.
    /// Each subscription made here has a matching removal in OnDestroy.
    /// </summary>
    void Start()
    {
		EventTriggerListener.Get(zoomIn.gameObject).onUp += OnZoom;
		EventTriggerListener.Get(logo.gameObject).onUp += OnZoomOut;
        EventTriggerListener.Get(startBtn.gameObject).onUp += OnStart;
        EventTriggerListener.Get(continueBtn.gameObject).onUp += OnStart;
        EventTriggerListener.Get(restartBtn.gameObject).onUp += OnRestart;
        EventTriggerListener.Get(loginQQ.gameObject).onUp += OnLoginQQ;
        EventTriggerListener.Get(loginWechat.gameObject).onUp += OnLoginWechat;
        EventTriggerListener.Get(loginVisitor.gameObject).onUp += OnLoginVisitor;
        EventTriggerListener.Get(achievementBtn.gameObject).onUp += OnAchievement;
        EventTriggerListener.Get(rankBtn.gameObject).onUp += OnRank;
        EventTriggerListener.Get(optionBtn.gameObject).onUp += OnOption;
        EventTriggerListener.Get(storyBtn.gameObject).onUp += OnStory;
        EventTriggerListener.Get(dlcBtn.gameObject).onUp += OnDLC;

        EventTriggerListener.Get(agreeToggle.gameObject).onUp += OnAgreeChange;

        EventTriggerListener.Get(changeDLCBtn.gameObject).onUp += OnChangeDLCMode;
        EventTriggerListener.Get(changeNormalBtn.gameObject).onUp += OnChangeNormalMode;

        // The toggle mirrors the saved consent flag. The terms row only appears when the player is
        // marked as in China and has already accepted the privacy flow.
        agreeToggle.isOn = Singleton<GameStatus>.GetInstance().agreeGdprInChina == 1;
        agreeLabel.onHrefClick.AddListener(OnTermOnService);
        agreeTerms.gameObject.SetActive(Singleton<GameStatus>.GetInstance().locationInChina == 1 && Singleton<GameStatus>.GetInstance().agreePrivacy == 1);

        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.LoginSocialSuccess, UpdateLoginState);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.LogoutSocialSuccess, UpdateLoginState);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.LoginVisitorSuccess, UpdateLoginState);
        
        // Each time the panel starts, the menu is back in normal mode, whatever mode was last
        // played.
        Singleton<GameStatus>.GetInstance().loopMode = 0;
        var animator = GetComponent<Animator>();

        // The animator's "Newly" flag selects the presentation for a first visit.
        isNewPlayer = Singleton<GameStatus>.GetInstance().playerVisitIndex == 0;
        animator.SetBool("Newly", isNewPlayer);

        bg = GameObject.Find("Bg");
        if (bg)
        {
            // Read from the "Bg" object itself, while UpdateBackground later writes through
            // GetComponentInChildren.
            originalUVSpeed = bg.GetComponent<TerrainUV>().speed;
        }

        UpdateBackground();

        // Must be taken before any slide runs, since UpdateTransPosition adds this offset on every
        // frame of a slide.
        restartOffset = restartBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition - continueBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition;

        isLoading = false;

        // Check is called before HasNew so the indicator reflects the story panel's current state.
        if (newStoryIndicator)
        {
            Panel<StoryPanel>.GetInstance().Check();
            newStoryIndicator.gameObject.SetActive(Panel<StoryPanel>.GetInstance().HasNew());
        }

        // With the guest button hidden, the two remaining login buttons are moved to x = -150 and
        // x = 150 at their own y, so they sit evenly around the centre.
        loginVisitor.gameObject.SetActive(false);

        loginQQ.GetComponent<RectTransform>().anchoredPosition = new Vector2(-150, loginQQ.GetComponent<RectTransform>().anchoredPosition.y);
        loginWechat.GetComponent<RectTransform>().anchoredPosition = new Vector2(150, loginWechat.GetComponent<RectTransform>().anchoredPosition.y); 
    }

    /// <summary>
    /// Removes exactly what Start added, so the event system and the trigger listeners keep no
    /// delegates pointing at a destroyed panel.
    /// </summary>
    void OnDestroy()
    {
		EventTriggerListener.Get(zoomIn.gameObject).onUp -= OnZoom;
		EventTriggerListener.Get(logo.gameObject).onUp -= OnZoomOut;

        EventTriggerListener.Get(startBtn.gameObject).onUp -= OnStart;
        EventTriggerListener.Get(continueBtn.gameObject).onUp -= OnStart;
        EventTriggerListener.Get(restartBtn.gameObject).onUp -= OnRestart;
        EventTriggerListener.Get(loginQQ.gameObject).onUp -= OnLoginQQ;
        EventTriggerListener.Get(loginWechat.gameObject).onUp -= OnLoginWechat;
        EventTriggerListener.Get(achievementBtn.gameObject).onUp -= OnAchievement;
        EventTriggerListener.Get(rankBtn.gameObject).onUp -= OnRank;
        EventTriggerListener.Get(optionBtn.gameObject).onUp -= OnOption;
        EventTriggerListener.Get(storyBtn.gameObject).onUp -= OnStory;
        EventTriggerListener.Get(dlcBtn.gameObject).onUp -= OnDLC;
        EventTriggerListener.Get(loginVisitor.gameObject).onUp -= OnLoginVisitor;

        EventTriggerListener.Get(agreeToggle.gameObject).onUp -= OnAgreeChange;

        EventTriggerListener.Get(changeDLCBtn.gameObject).onUp -= OnChangeDLCMode;
        EventTriggerListener.Get(changeNormalBtn.gameObject).onUp -= OnChangeNormalMode;

        agreeLabel.onHrefClick.RemoveAllListeners();

        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.LoginSocialSuccess, UpdateLoginState);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.LoginVisitorSuccess, UpdateLoginState);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.LogoutSocialSuccess, UpdateLoginState);
    }

    /// <summary>
    /// Places the play-button groups for the current frame of a slide. Every group takes the y of
    /// the start group, and x comes from p = easeInBack(0, 1, progress) times a 650-unit shift.
    /// Toward loop mode, the start and continue groups go from x 0 to -650 while the loop-mode
    /// group comes from 650 to 0; the other direction reverses this. easeInBack dips below zero
    /// first: at half progress p is about -0.088, so the start group sits near x +57 before it
    /// swings left.
    /// </summary>
    private void UpdateTransPosition()
    {
        var pos = startBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition;

        float p = iTween.easeInBack(0.0f, 1.0f, transCounter.Percent());
        float shiftValue = 650.0f;

        if (transToDLC)
        {
            startBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-shiftValue * p, pos.y);
            dlcBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(shiftValue * (1 -p), pos.y);

            continueBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-shiftValue * p, pos.y);
            // Restart follows continue at the saved offset instead of being computed from p.
            restartBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition = continueBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition + restartOffset;
        }
        else
        {
            startBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-shiftValue * (1 - p), pos.y);
            continueBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-shiftValue * (1 - p), pos.y);

            dlcBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(shiftValue * p, pos.y);
            restartBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition = continueBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition + restartOffset;
        }
    }

    /// <summary>
    /// The slide runs only while a direction flag is set. When the counter expires, a slide toward
    /// loop mode fires the "Hint" trigger on the loop-mode group's animator. Both flags are then
    /// cleared, so later frames do no work.
    /// </summary>
    void Update()
    {
        if (transToDLC || transToNormal)
        {
            transCounter.Tick(Time.deltaTime);
            UpdateTransPosition();

            if (transCounter.IsExpired())
            {
                if (transToDLC)
                {
                   dlcBtn.transform.parent.GetComponent<Animator>().SetTrigger("Hint");
                }

                transToDLC = false;
                transToNormal = false;
            }
        }
    }

    /// <summary>
    /// Loop mode stays locked until at least one boss is finished. In the locked case only a
    /// message is shown, and loopMode and the buttons are left as they are.
    /// </summary>
    private void OnChangeDLCMode(GameObject go)
    {
        // Not finish last is not Confirm
        if (Singleton<GameStatus>.GetInstance().finishedBossCnt < 1)
        {
            MonoSingleton<SoundManager>.GetInstance().PlayUIClick();
            MonoSingleton<MessageBox>.GetInstance().Display(Singleton<TextManager>.GetInstance().GetText("DLC_text06"),
            OnCancel, string.Empty);
            return;
        }

        // loopMode must be 1 before UpdateBackground reads it, or the background would keep the
        // normal material and speed.
        Singleton<GameStatus>.GetInstance().loopMode = 1;

        // Reset and Clamp restart the shared counter, so a slide started in the middle of another
        // one begins again from the start.
        transCounter.Reset();
        transCounter.Clamp();

        iTween.PunchScale(changeDLCBtn.gameObject, Vector3.one * 0.3f, 0.5f);
        MonoSingleton<SoundManager>.GetInstance().PlayUIClick();


        UpdateBackground();
        // The loop-mode group and the normal groups are both switched on, so both are visible
        // while they slide past each other.
        UpdateButtonStateIgnoreDLC();

        transToDLC = true;
        transToNormal = false;
        // Applies the first frame at once, so the buttons do not show their old positions for a
        // frame before Update runs.
        UpdateTransPosition();

        // Delay
        StartCoroutine(_DelayTriggerNormal());

    }

    /// <summary>
    /// Mirror of OnChangeDLCMode without the boss check. It sets loopMode to 0 and slides in the
    /// opposite direction.
    /// </summary>
    private void OnChangeNormalMode(GameObject go)
    {
        Singleton<GameStatus>.GetInstance().loopMode = 0;

        transCounter.Reset();
        transCounter.Clamp();

        iTween.PunchScale(changeNormalBtn.gameObject, Vector3.one * 0.3f, 0.5f);
        MonoSingleton<SoundManager>.GetInstance().PlayUIClick();

        UpdateBackground();
        UpdateButtonStateIgnoreDLC();
        transToNormal = true;
        transToDLC = false;
        UpdateTransPosition();

        // Delay
        StartCoroutine(_DelayTriggerDLC());
    }

    /// <summary>
    /// After 0.25 seconds, both mode switch buttons are turned back on and the terms animator gets
    /// the "DLC" trigger. OnChangeNormalMode starts this coroutine.
    /// </summary>
    private IEnumerator _DelayTriggerDLC()
    {
        yield return new WaitForSeconds(0.25f);
        ShowAllDlcButton();
        dlcTerms.GetComponent<Animator>().SetTrigger("DLC");
    }

    /// <summary>
    /// Same delay as _DelayTriggerDLC, but it sends "Normal". OnChangeDLCMode starts this
    /// coroutine.
    /// </summary>
    private IEnumerator _DelayTriggerNormal()
    {
        yield return new WaitForSeconds(0.25f);
        ShowAllDlcButton();
        dlcTerms.GetComponent<Animator>().SetTrigger("Normal");
    }

    private void OnLoginWechat(GameObject go)
    {
        Singleton<LoginManager>.GetInstance().LoginWechat();
    }

    private void OnLoginQQ(GameObject go)
    {
        Singleton<LoginManager>.GetInstance().LoginQQ();
    }

    private void OnAgreeChange(GameObject go)
    {
        Singleton<GameStatus>.GetInstance().agreeGdprInChina = (agreeToggle.isOn) == false ? 1 : 0;
    }

    /// <summary>
    /// The three play groups start hidden and only appear when OnZoom calls UpdateButtonState.
    /// Passing null to UpdateLoginState refreshes the login flag and the loop-mode icons without
    /// touching the mode or the button positions.
    /// </summary>
    public override void Init()
    {
        base.Init();

        restartBtn.transform.parent.gameObject.SetActive(false);
        continueBtn.transform.parent.gameObject.SetActive(false);
        startBtn.transform.parent.gameObject.SetActive(false);

        UpdateLoginState(null);
    }

    /// <summary>
    /// Called by Init with null and by the three login events subscribed in Start. The icon part
    /// runs every time: the lock icon shows while no boss is finished, and the new-content icon
    /// shows once one is finished and loop mode has never been played.
    /// </summary>
    private void UpdateLoginState(GameEvent evt)
    {
        var animator = GetComponent<Animator>();
        bool needLogin = Singleton<LoginManager>.GetInstance().NeedLogin() &&
            Singleton<LoginManager>.GetInstance().IsTencentLogin();
        if (animator)
            animator.SetBool("NeedLogin", needLogin);

        // Set DLC anim state
        dlcLockIcon.gameObject.SetActive(Singleton<GameStatus>.GetInstance().finishedBossCnt < 1);
        dlcNewerIcon.gameObject.SetActive(Singleton<GameStatus>.GetInstance().finishedBossCnt >= 1 && Singleton<GameStatus>.GetInstance().loopModePlayed == 0);

        // Only an actual event returns the panel to normal mode and snaps the buttons back.
        if (evt != null)
        {
            if (evt.type == (int)SystemEventType.LoginSocialSuccess)
            {
                Singleton<GameStatus>.GetInstance().loopMode = 0;
            }

            // transToDLC is set just for one UpdateTransPosition call with the freshly reset
            // counter, which places the groups at the start of a slide toward loop mode. It is
            // cleared again right after, so Update does not animate.
            transCounter.Reset();
            transToDLC = true;
            UpdateTransPosition();
            transToDLC = false;

            // The terms animator is zoomed only when no login is still required. In both branches
            // loopMode goes back to 0 and the background is repainted.
            if (needLogin)
            {
                dlcTerms.GetComponent<Animator>().SetBool("Zoom", false);
                Singleton<GameStatus>.GetInstance().loopMode = 0;
                UpdateBackground();
            }
            else
            {
                dlcTerms.GetComponent<Animator>().SetBool("Zoom", true);
                Singleton<GameStatus>.GetInstance().loopMode = 0;
                UpdateBackground();
            }

            // UpdateDLCState reads loopMode after the branches above set it to 0, so the switch
            // buttons match the normal mode after any login or logout.
            UpdateDLCState();
        }
    }

    private void OnCancel()
    {

    }

    /// <summary>
    /// True when the player is marked as in China but has not given the extra consent. Callers then
    /// open OnPrivacyChinaStepOne instead of acting.
    /// </summary>
    private bool CheckChinaPrivacy()
    {
        return Singleton<GameStatus>.GetInstance().agreeGdprInChina == 0 &&
            Singleton<GameStatus>.GetInstance().locationInChina == 1;
    }

    /// <summary>
    /// True once OnPrivacyFinish has run. Until then, callers open OnPrivacyLocation to start the
    /// consent flow.
    /// </summary>
    private bool CheckPrivacy()
    {
        return Singleton<GameStatus>.GetInstance().agreePrivacy == 1;
    }

    /// <summary>
    /// Options open without any consent check, unlike the other gated menu actions.
    /// </summary>
    private void OnOption(GameObject go) { 
        MonoSingleton<SoundManager>.GetInstance().SwitchBgm("Menu");
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ShowOption);
    }

    private void OnPrivacyCancel()
    {

    }

    /// <summary>
    /// Handles links clicked in the terms label and in the consent dialogs. The id "pp" opens the
    /// privacy policy and any other id opens the terms of service; the saved China location picks
    /// which set of pages is used.
    /// </summary>
    private void OnTermOnService(string id)
    {
        if (Singleton<GameStatus>.GetInstance().locationInChina == 1)
        {
            if (id == "pp")
            {
                Application.OpenURL("https://privacy.publisher.example/");
            }
            else
            {
                Application.OpenURL("http://game.publisher.example/contract.shtml");
            }
        }
        else
        {
            if (id == "pp")
            {
                Application.OpenURL("http://www.studio.example/contract/meowoof_privacypolicy.shtml");
            }
            else
            {
                Application.OpenURL("http://www.studio.example/contract/meowoof_termsofservice.shtml");
            }
        }
    }

    /// <summary>
    /// Link handler of the location dialog. It closes both the message box and the location dialog,
    /// then shows an explanation whose only button returns to the location dialog through
    /// OnPrivacyLocation.
    /// </summary>
    private void OnEEA(string id)
    {
        MonoSingleton<MessageBox>.GetInstance().Hide();
        MonoSingleton<MessageLocationDialog>.GetInstance().Hide();
        MonoSingleton<MessageScrollingBox>.GetInstance().
            Display(string.Empty, Singleton<TextManager>.GetInstance().GetText("GDPR_text_05"),
            OnPrivacyLocation, "GDPR_BUTTON_BACK");
    }

    /// <summary>
    /// Reached by declining step two. The player can go back to step two or quit.
    /// </summary>
    private void OnPrivacyExit()
    {
        MonoSingleton<MessageScrollingBox>.GetInstance().
            Display(string.Empty, Singleton<TextManager>.GetInstance().GetText("GDPR_text_03"),
            OnPrivacyStepTwo, DoExitGame, "GDPR_BUTTON_BACK", "GDPR_BUTTON_EXIT_THE_GAME");
    }

    /// <summary>
    /// Reached by answering no at step five. Quitting is the only choice offered.
    /// </summary>
    private void OnPrivacyExit2()
    {
        MonoSingleton<MessageScrollingBox>.GetInstance().
            Display(string.Empty, Singleton<TextManager>.GetInstance().GetText("GDPR_text_08"),
            DoExitGame,  "GDPR_BUTTON_EXIT_THE_GAME");
    }

    /// <summary>
    /// Reached by declining the China consent. Going back returns to OnPrivacyChinaStepOne.
    /// </summary>
    private void OnPrivacyChinaExit()
    {
        MonoSingleton<MessageScrollingBox>.GetInstance().
            Display(string.Empty, Singleton<TextManager>.GetInstance().GetText("GDPR_text_13"),
            OnPrivacyChinaStepOne, DoExitGame, "GDPR_BUTTON_BACK", "GDPR_BUTTON_EXIT_THE_GAME");
    }

    private void DoExitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// China consent screen. Agreeing goes straight to OnPrivacyFinish, so players marked as in
    /// China skip the numbered steps.
    /// </summary>
    private void OnPrivacyChinaStepOne()
    {
        MonoSingleton<MessageScrollingBox>.GetInstance().
            Display(string.Empty, Singleton<TextManager>.GetInstance().GetText("GDPR_text_12"),
            OnPrivacyFinish, OnPrivacyChinaExit, 
            "GDPR_BUTTON_AGREE", "GDPR_BUTTON_DISAGREE", OnTermOnService);
    }

    /// <summary>
    /// Start of the consent flow. The chosen region sets locationInChina and locationInEEA before
    /// the matching steps run.
    /// </summary>
    private void OnPrivacyLocation()
    {
        MonoSingleton<SoundManager>.GetInstance().PlayUIClick();
        MonoSingleton<MessageLocationDialog>.GetInstance().
            Display(string.Empty, Singleton<TextManager>.GetInstance().GetText("GDPR_text_04"),
            OnLocationChina, OnLocationEEA, OnLocationOther,
            "GDPR_BUTTON_CN", "GDPR_BUTTON_EEA", "GDPR_BUTTON_OTHER", OnEEA);
    }

    private void OnLocationChina()
    {
        Singleton<GameStatus>.GetInstance().locationInChina = 1;
        Singleton<GameStatus>.GetInstance().locationInEEA = 0;
        OnPrivacyChinaStepOne();
    }

    private void OnLocationEEA()
    {
        Singleton<GameStatus>.GetInstance().locationInChina = 0;
        Singleton<GameStatus>.GetInstance().locationInEEA = 1;

        OnPrivacyStepOne();
    }

    /// <summary>
    /// Takes the same path as the EEA choice, but with locationInEEA at 0, OnPrivacyStepFour
    /// finishes without the extra questions.
    /// </summary>
    private void OnLocationOther()
    {
        Singleton<GameStatus>.GetInstance().locationInChina = 0;
        Singleton<GameStatus>.GetInstance().locationInEEA = 0;

        OnPrivacyStepOne();
    }


    /// <summary>
    /// First general step. Declining runs OnPrivacyCancel, which changes no flag, so the next gated
    /// action opens the flow again from the location choice.
    /// </summary>
    private void OnPrivacyStepOne()
    {

        MonoSingleton<MessageScrollingBox>.GetInstance().
            Display(string.Empty, Singleton<TextManager>.GetInstance().GetText("GDPR_text_01"),
            OnPrivacyStepTwo, OnPrivacyCancel, "GDPR_BUTTON_AGREE", "GDPR_BUTTON_DISAGREE", OnTermOnService);
    }

    private void OnPrivacyStepTwo()
    {

        MonoSingleton<MessageScrollingBox>.GetInstance().
            Display(string.Empty, Singleton<TextManager>.GetInstance().GetText("GDPR_text_02"),
            OnPrivacyStepFour, OnPrivacyExit, "GDPR_BUTTON_AGREE", "GDPR_BUTTON_DISAGREE", OnTermOnService);
    }

    /// <summary>
    /// Players not marked as in the EEA finish here. Players in the EEA answer a yes/no question:
    /// yes leads to step six and no to step five.
    /// </summary>
    private void OnPrivacyStepFour()
    {
        if (Singleton<GameStatus>.GetInstance().locationInEEA == 0)
        {
            OnPrivacyFinish();
        }
        else
        {
            MonoSingleton<MessageScrollingBox>.GetInstance().
                Display(string.Empty,
                Singleton<TextManager>.GetInstance().GetText("GDPR_text_06"), OnPrivacyStepSix, OnPrivacyStepFive, "GDPR_BUTTON_YES", "GDPR_BUTTON_NO");
        }
    }

    /// <summary>
    /// Second chance after a no at step four. Yes joins step six, and no ends at OnPrivacyExit2.
    /// </summary>
    private void OnPrivacyStepFive()
    {
        MonoSingleton<MessageScrollingBox>.GetInstance().
            Display(string.Empty,
            Singleton<TextManager>.GetInstance().GetText("GDPR_text_07"), OnPrivacyStepSix, OnPrivacyExit2, "GDPR_BUTTON_YES", "GDPR_BUTTON_NO");
    }

    private void OnPrivacyStepSix()
    {
        MonoSingleton<MessageScrollingBox>.GetInstance().
            Display(string.Empty,
            Singleton<TextManager>.GetInstance().GetText("GDPR_text_09"), OnPrivacyFinish, OnPrivacyStepSeven, "GDPR_BUTTON_AGREE", "GDPR_BUTTON_DISAGREE", OnTermOnService);
    }

    /// <summary>
    /// Declining step six leads here. Going back returns to step six, and the other choice quits.
    /// </summary>
    private void OnPrivacyStepSeven()
    {
        MonoSingleton<MessageScrollingBox>.GetInstance().
            Display(string.Empty,
            Singleton<TextManager>.GetInstance().GetText("GDPR_text_10"), OnPrivacyStepSix, DoExitGame, "GDPR_BUTTON_BACK", "GDPR_BUTTON_EXIT_THE_GAME");
    }

    /// <summary>
    /// Every accepting path ends here. Both consent flags become 1, so from now on CheckPrivacy
    /// passes and CheckChinaPrivacy fails, and Save keeps that across launches. The terms row shows
    /// only for players marked as in China.
    /// </summary>
    private void OnPrivacyFinish()
    {
        Singleton<GameStatus>.GetInstance().agreeGdprInChina = 1;
        Singleton<GameStatus>.GetInstance().agreePrivacy = 1;
        agreeToggle.isOn = true;
        agreeTerms.gameObject.SetActive(Singleton<GameStatus>.GetInstance().locationInChina == 1);
        Singleton<GameStatus>.GetInstance().Save();
    }

    /// <summary>
    /// Uses the same consent gate as the other actions, plus a reachability check: with no network
    /// it shows a message and returns before the leaderboard event is dispatched.
    /// </summary>
    private void OnRank(GameObject go) {

        if (CheckPrivacy())
        {
            if (CheckChinaPrivacy())
            {
                OnPrivacyChinaStepOne();
            }
            else
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    MonoSingleton<MessageBox>.GetInstance().Display(Singleton<TextManager>.GetInstance().GetText("text_069"),
                        OnCancel, string.Empty);
                    return;
                }
                
                 MonoSingleton<SoundManager>.GetInstance().SwitchBgm("Menu");
                Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ShowLeaderBoard);
            }
        }
        else
        {
            OnPrivacyLocation();
        }
    }

    private void OnAchievement(GameObject go)
    {
        if (CheckPrivacy())
        {
            if (CheckChinaPrivacy())
            {
                OnPrivacyChinaStepOne();
            }
            else
            {
                MonoSingleton<SoundManager>.GetInstance().SwitchBgm("Menu");
                Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ShowAchievement);
            }
        }
        else
        {
            OnPrivacyLocation();
        }
    }

    /// <summary>
    /// Runs after the restart confirmation. It increments tutorialOnComic, resets loopMode, and
    /// clears the state held by the power-up, player, procedure and record managers. It then hides
    /// the panel and plays the comic, as for a new game.
    /// </summary>
    private void OnConfirm() {
        Singleton<GameStatus>.GetInstance().tutorialOnComic++;
        Singleton<GameStatus>.GetInstance().loopMode = 0;

        PowerUpManager.Clear();
        Player.Clear();
        ProcedureManager.Clear();
		PlayerRecord.Clear();
        ProcedureManager.Reset();
        MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_start);
        Hide();
        MonoSingleton<SoundManager>.GetInstance().SwitchBgm("Story_Start");
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ShowComic);
    }

    /// <summary>
    /// The dispatched event reaches UpdateLoginState through the listener added in Start.
    /// </summary>
    private void OnLoginVisitor(GameObject go)
    {
        Singleton<GameStatus>.GetInstance().loginWithGuest = 1;
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.LoginVisitorSuccess);
    }

    /// <summary>
    /// The first play of loop mode sets loopModePlayed and saves it, which hides the new-content
    /// icon from the next UpdateLoginState on. Loading then runs without the consent gate used by
    /// the start button.
    /// </summary>
    private void OnDLC(GameObject go)
    {
        if (Singleton<GameStatus>.GetInstance().loopModePlayed == 0)
        {
            Singleton<GameStatus>.GetInstance().loopModePlayed = 1;
            Singleton<GameStatus>.GetInstance().Save();
        }

        MonoSingleton<SoundManager>.GetInstance().PlayUIConfirm();
        StartCoroutine(_LoadGame());
    }

    private void OnStory(GameObject go)
    {
        if (CheckPrivacy())
        {
            if (CheckChinaPrivacy())
            {
                OnPrivacyChinaStepOne();
            }
            else
            {
                MonoSingleton<SoundManager>.GetInstance().SwitchBgm("Menu");
                Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ShowStory);

                // Opening the story list clears the new-story marker without asking HasNew again.
                if (newStoryIndicator)
                {
                    newStoryIndicator.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            OnPrivacyLocation();
        }
    }

    /// <summary>
    /// While a load is running the click is ignored. Otherwise the restart only happens once the
    /// confirmation box calls OnConfirm.
    /// </summary>
    void OnRestart(GameObject go)
    {
        if(isLoading)
        {
            return;
        }
        if (CheckPrivacy())
        {
            if (CheckChinaPrivacy())
            {
                OnPrivacyChinaStepOne();
            }
            else
            {
                MonoSingleton<SoundManager>.GetInstance().PlayUIClick();
                MonoSingleton<MessageBox>.GetInstance().Display(Singleton<TextManager>.GetInstance().GetText("RESTART_CONFIRM"), 
                    OnConfirm, OnCancel, "text_083", string.Empty);
            }
        }
        else
        {
            OnPrivacyLocation();
        }
    }

    /// <summary>
    /// Shared by the start and continue buttons. After the consent gate, a player who has finished
    /// the tutorial loads the game in normal mode, and anyone else gets the comic instead of a
    /// scene load.
    /// </summary>
    void OnStart(GameObject go)
    {
        if (CheckPrivacy())
        {
            if (CheckChinaPrivacy())
            {
                OnPrivacyChinaStepOne();
            }
            else
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_start);
                if (Singleton<GameStatus>.GetInstance().tutorialDone == 1)
                {
                    Singleton<GameStatus>.GetInstance().loopMode = 0;
                    StartCoroutine(_LoadGame());
                }
                else
                {
                    Hide();
                    MonoSingleton<SoundManager>.GetInstance().SwitchBgm("Story_Start");
                    Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ShowComic);
                }
            }
        }
        else
        {
            OnPrivacyLocation();
        }
    }

    /// <summary>
    /// isLoading is set before the 0.33 second wait, so a restart cannot be opened during it. After
    /// the wait, LoadingStart is dispatched and scene build index 2 is loaded. Nothing here sets
    /// loopMode, so the scene sees whatever mode the caller left.
    /// </summary>
    IEnumerator _LoadGame()
    {
        isLoading = true;

        MonoSingleton<MessageBox>.GetInstance().Hide();
        yield return new WaitForSeconds(0.33f);
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(new GameEvent(SystemEventType.LoadingStart));
        SceneManager.LoadScene(2);
    }

    /// <summary>
    /// Loads the same scene as _LoadGame but at once, with no wait and no isLoading flag, and hides
    /// the "Bg" object first.
    /// </summary>
    public void LoadGame()
    {
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(new GameEvent(SystemEventType.LoadingStart));
        if (GameObject.Find("Bg"))
            GameObject.Find("Bg").gameObject.SetActive(false);
        SceneManager.LoadScene(2);
    }

    /// <summary>
    /// Used by the delayed switch coroutines. It overrides the one-button choice made by
    /// UpdateDLCState until UpdateDLCState runs again.
    /// </summary>
    public void ShowAllDlcButton()
    {
        changeDLCBtn.gameObject.SetActive(true);
        changeNormalBtn.gameObject.SetActive(true);
    }

    public void HideAllButton()
    {
        restartBtn.transform.parent.gameObject.SetActive(false);
        continueBtn.transform.parent.gameObject.SetActive(false);
        startBtn.transform.parent.gameObject.SetActive(false);
        dlcBtn.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Loop mode scrolls 1.5 times faster and uses material index 1, while normal mode restores the
    /// saved speed and material 0. With a saved speed of (0.2, 0), loop mode sets (0.3, 0).
    /// </summary>
    public void UpdateBackground()
    {
        if (bg)
        {
            var bgUV = bg.GetComponentInChildren<TerrainUV>();
            bgUV.speed = Singleton<GameStatus>.GetInstance().loopMode == 1 ? originalUVSpeed * 1.5f : originalUVSpeed;

            var renderer = bg.GetComponentInChildren<MeshRenderer>();
            renderer.material = Singleton<GameStatus>.GetInstance().loopMode == 1 ? bgUV.materials[1] : bgUV.materials[0];
        }
    }

    /// <summary>
    /// Used while switching modes. The loop-mode group is shown together with the groups for the
    /// current kind of player, so the slide can move one set out of view and the other in.
    /// </summary>
    public void UpdateButtonStateIgnoreDLC()
    {
        if (isNewPlayer)
        {
            restartBtn.transform.parent.gameObject.SetActive(false);
            continueBtn.transform.parent.gameObject.SetActive(false);
            startBtn.transform.parent.gameObject.SetActive(true);
            dlcBtn.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            restartBtn.transform.parent.gameObject.SetActive(true);
            continueBtn.transform.parent.gameObject.SetActive(true);
            dlcBtn.transform.parent.gameObject.SetActive(true);
            startBtn.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Acts only while zoomed in, and shows just the group for the current mode. In normal mode
    /// that is start for a new player, or continue and restart otherwise; in loop mode it is only
    /// the loop-mode group.
    /// </summary>
    public void UpdateButtonState()
    {
        if (zoom)
        {
            if (isNewPlayer)
            {
                restartBtn.transform.parent.gameObject.SetActive(false);
                continueBtn.transform.parent.gameObject.SetActive(false);
                startBtn.transform.parent.gameObject.SetActive(Singleton<GameStatus>.GetInstance().loopMode == 0);
                dlcBtn.transform.parent.gameObject.SetActive(Singleton<GameStatus>.GetInstance().loopMode == 1);
            }
            else
            {
                restartBtn.transform.parent.gameObject.SetActive(Singleton<GameStatus>.GetInstance().loopMode == 0);
                continueBtn.transform.parent.gameObject.SetActive(Singleton<GameStatus>.GetInstance().loopMode == 0);
                dlcBtn.transform.parent.gameObject.SetActive(Singleton<GameStatus>.GetInstance().loopMode == 1);
                startBtn.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows the switch button that leads to the other mode: only the loop-mode switch in normal
    /// mode, and only the normal switch in loop mode.
    /// </summary>
    private void UpdateDLCState()
    {
        changeDLCBtn.gameObject.SetActive(Singleton<GameStatus>.GetInstance().loopMode == 0);
        changeNormalBtn.gameObject.SetActive(Singleton<GameStatus>.GetInstance().loopMode == 1);
    }

    /// <summary>
    /// Ignored unless zoomed in. It clears the zoom flag and animator state, refreshes the switch
    /// buttons, and hides every play group. The terms animator is only unzoomed when no login is
    /// required.
    /// </summary>
    private void OnZoomOut(GameObject go)
    {
        if (!zoom)
        {
            return;
        }

        zoom = false;

        bool needLogin = Singleton<LoginManager>.GetInstance().NeedLogin() &&
            Singleton<LoginManager>.GetInstance().IsTencentLogin();

        var animator = GetComponent<Animator>();
        animator.SetBool("Zoom", false);
        MonoSingleton<SoundManager>.GetInstance().PlayUIClick();

        if (!needLogin)
            dlcTerms.GetComponent<Animator>().SetBool("Zoom", false);

        UpdateDLCState();
        HideAllButton();
    }

    /// <summary>
    /// Ignored if already zoomed. It sets the zoom flag before UpdateButtonState runs, because that
    /// method does nothing while zoom is false. The terms animator is only zoomed when no login is
    /// required.
    /// </summary>
    private void OnZoom(GameObject go)
    {
        if (zoom)
        {
            return;
        }

        zoom = true;

        bool needLogin = Singleton<LoginManager>.GetInstance().NeedLogin() &&
            Singleton<LoginManager>.GetInstance().IsTencentLogin();

        var animator = GetComponent<Animator>();
        animator.SetBool("Zoom", true);
        MonoSingleton<SoundManager>.GetInstance().PlayUIClick();

        if(!needLogin)
            dlcTerms.GetComponent<Animator>().SetBool("Zoom", true);

        UpdateDLCState();
        UpdateButtonState();
    }
}
