/// <summary>
/// End-of-run results panel for the DLC mode, opened by DLC_ShowComplete. Show fills the score,
/// best score and rank texts and plays the banner's "in" animation, which OnIdle then switches to a
/// looping "idle". A DLC_NewRecord event before Show sets markedNew, which turns on the new-record
/// badge. While shown, Update compares DLC_Position with DLC_LastPosition and, when the rank
/// improved, counts the displayed rank down once, with a sound whose end scoreAnimated tracks. Hide
/// resets the flags, and the buttons load scene 1, open the leaderboard or reload the run.
/// </summary>
public class DLCCompletePanel : Panel<DLCCompletePanel> {
    public UnityEngine.UI.Button continueBtn;
    public UnityEngine.UI.Button exitBtn;
    public UnityEngine.UI.Button rankBtn;
    public Spine.Unity.SkeletonAnimation banner;
    public UnityEngine.UI.Text scoreValue;
    public UnityEngine.UI.Text rankValue;
    public UnityEngine.UI.Text bestScoreValue;
    public UnityEngine.UI.Image rankPlus;
    public UnityEngine.RectTransform newRecord;

    /// <summary>
    /// Set by the DLC_NewRecord event and read by Show, so the event must arrive before Show for
    /// the badge to appear; Hide clears it.
    /// </summary>
    private bool markedNew = false;
    private bool animated;
    /// <summary>
    /// True while no count-up sound is running; it starts true so that Hide plays no end sound when
    /// no tween has run.
    /// </summary>
    private bool scoreAnimated = true;

    public override void Init() {
        base.Init();
        gameObject.SetActive(false);
        banner.gameObject.SetActive(false);
        newRecord.gameObject.SetActive(false);

        Singleton<GameEventSystem>.GetInstance().AddEventListener(
            SystemEventType.DLC_ShowComplete, new System.Action<GameEvent>(Show));
        Singleton<GameEventSystem>.GetInstance().AddEventListener(
            SystemEventType.DLC_NewRecord, new System.Action<GameEvent>(NewRecord));

        EventTriggerListener.Get(rankBtn.gameObject).onUp += OnRank;
        EventTriggerListener.Get(continueBtn.gameObject).onUp += OnContinue;
        EventTriggerListener.Get(exitBtn.gameObject).onUp += OnExit;
    }

    private void OnDestroy() {
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(
            SystemEventType.DLC_NewRecord, new System.Action<GameEvent>(NewRecord));
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(
            SystemEventType.DLC_ShowComplete, new System.Action<GameEvent>(Show));

        EventTriggerListener.Get(rankBtn.gameObject).onUp -= OnRank;
        EventTriggerListener.Get(continueBtn.gameObject).onUp -= OnContinue;
        EventTriggerListener.Get(exitBtn.gameObject).onUp -= OnExit;
    }

    private void OnExit(UnityEngine.GameObject go) {
        MonoSingleton<SoundManager>.GetInstance().PlayUIClick();
        // Loads the scene at build index 1.
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
    }

    private void OnRank(UnityEngine.GameObject go){
        MonoSingleton<SoundManager>.GetInstance().PlayUIClick();
        // With no network the leaderboard is not opened; a message box with text_069 is shown
        // instead, and its callback OnCancel does nothing.
        if(UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable) {
            MonoSingleton<MessageBox>.GetInstance().Display(
                Singleton<TextManager>.GetInstance().GetText("text_069"), OnCancel, string.Empty, null, false);
            return;
        }
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ShowDLCLeaderBoard);
    }

    private void OnCancel() {

    }

    private void OnContinue(UnityEngine.GameObject go){
        // Hides first, so Hide resets the flags and ends any count-up sound before the run is
        // reloaded.
        Hide();
        MonoSingleton<SoundManager>.GetInstance().PlayUIClick();
        MonoSingleton<SoundManager>.GetInstance().ChangeToInGame();
        MonoSingleton<ProcedureManager>.GetInstance().Reload();
    }

    private void NewRecord(GameEvent evt) {
        markedNew = true;
    }

    public override void Show() {
        base.Show();
        banner.gameObject.SetActive(true);
        banner.AnimationState.SetAnimation(0, "in", false);
        // Complete is attached to the track entry that SetAnimation just created, so OnIdle fires
        // once the one-shot "in" animation ends.
        banner.AnimationState.GetCurrent(0).Complete += OnIdle;
        rankPlus.gameObject.SetActive(false);
        // Positions are shown plus one, so a stored position of 0 reads as rank 1; the text starts
        // at the old position and Update may count it down.
        rankValue.text = (Singleton<LoginManager>.GetInstance().DLC_LastPosition + 1).ToString();
        // Distance is truncated to whole units, so 123.9 shows as 123.
        scoreValue.text = ((int)MonoSingleton<MiniGameManager>.GetInstance().distance).ToString();
        bestScoreValue.text = Singleton<GameStatus>.GetInstance().dlcBestScore.ToString();
        newRecord.gameObject.SetActive(markedNew);
        MonoSingleton<SoundManager>.GetInstance().SwitchBgm("Menu");
    }

    private void OnUpdateRankValue(float value) {
        // value is the tweened position between DLC_LastPosition and DLC_Position; it is rounded
        // and one is added to match the numbering in Show, so 41.6 shows as 43.
        rankValue.text = (1 + UnityEngine.Mathf.RoundToInt(value)).ToString();
    }
    
    private void OnStopScoreSound(){
        scoreAnimated = true;
        MonoSingleton<SoundManager>.GetInstance().PlaySound("Play_UI_Score_End", false, gameObject);
    }

    private void Update() {
        // A lower position number is a better rank, so rankPlus shows on every frame in which the
        // rank improved.
        if(Singleton<LoginManager>.GetInstance().DLC_Position <
            Singleton<LoginManager>.GetInstance().DLC_LastPosition) {
            rankPlus.gameObject.SetActive(true);
        } else {
            rankPlus.gameObject.SetActive(false);
        }
        // animated latches, so the count-up tween and its sound start only once a showing.
        if(!animated && Singleton<LoginManager>.GetInstance().DLC_Position
            < Singleton<LoginManager>.GetInstance().DLC_LastPosition) {
            animated = true;
            scoreAnimated = false;
            // The tween lasts half a second plus half a second per full 100 places gained, capped
            // at 5 seconds: from 450 to 120 the gap is 330, integer division gives 3, so the time
            // is 2 seconds; gaps of 900 or more all take 5 seconds.
            int dist = UnityEngine.Mathf.Abs(Singleton<LoginManager>.GetInstance().DLC_Position
                - Singleton<LoginManager>.GetInstance().DLC_LastPosition);
            dist /= 100;
            float time = 0.5f + dist * 0.5f;
            time = UnityEngine.Mathf.Min(time, 5.0f);
            MonoSingleton<SoundManager>.GetInstance().PlaySound("Play_UI_Score", false, gameObject);
            // iTween calls OnUpdateRankValue on each step and OnStopScoreSound at the end, both
            // looked up by name on this object, so renaming either method silently stops the
            // count-up text or the end sound.
            iTween.ValueTo(gameObject, iTween.Hash("from", Singleton<LoginManager>.GetInstance().DLC_LastPosition, "to",
                Singleton<LoginManager>.GetInstance().DLC_Position, 
                "time", time, "onupdate", "OnUpdateRankValue", "onupdatetarget", gameObject,
                "oncomplete", "OnStopScoreSound", "oncompletetarget", gameObject));
        }
    }

    /// <summary>
    /// Clears the new-record flag and the count-up latch for the next showing and ends the count-up
    /// sound if the tween had not finished.
    /// </summary>
    public override void Hide() {
        markedNew = false;
        animated = false;
        if(!scoreAnimated) {
            MonoSingleton<SoundManager>.GetInstance().PlaySound("Play_UI_Score_End", false, gameObject);
        }
        Singleton<LoginManager>.GetInstance().MarkRead();
        base.Hide();
    }

    private void OnIdle(Spine.TrackEntry trackEntry) {
        // Unsubscribes from the finished "in" entry before replacing it, so the handler does not
        // stay attached; the idle track loops and needs no Complete handling.
        banner.AnimationState.GetCurrent(0).Complete -= OnIdle;
        banner.AnimationState.SetAnimation(0, "idle", true);
    }

}
