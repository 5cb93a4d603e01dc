/*
 * Shows a loading screen on LoadingStart and keeps it up for at least a minimum time after
 * LoadingComplete or LoadingCompleteInCamp arrives. Show starts a Counter of minTime, or 2.5 s in
 * tutorial mode, and picks a tip. Update ticks the counter only while shown. Hide just sets a
 * flag, so the close waits in Update until the counter expires. Outside tutorial mode the panel
 * then closes through DoHide. In tutorial mode it fires the Animator's "Leave" and resets the
 * counter with float.MaxValue instead, so the panel stays until DoHide runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LoadingPanel : Panel<LoadingPanel>
{
	public Text tips;
	bool isShow;
	bool isTutorial;
	bool isHide;
	public List<string> tipKeys=new List<string>();
	public string tutorialKey;
	public float minTime=2.0f;
	float time;
	Counter duration;
	Vector2 original;
	bool isFromCamp;
	void Start ()
	{
		gameObject.SetActive (false);
		Singleton<GameEventSystem>.GetInstance ().AddEventListener (SystemEventType.LoadingStart, Show);
		Singleton<GameEventSystem>.GetInstance ().AddEventListener (SystemEventType.LoadingComplete, Hide);
		Singleton<GameEventSystem>.GetInstance ().AddEventListener (SystemEventType.LoadingCompleteInCamp, OnLoadedFromCamp);
	}

	void OnDestroy ()
	{
		Singleton<GameEventSystem>.GetInstance ().RemoveEventListener (SystemEventType.LoadingStart, Show);
		Singleton<GameEventSystem>.GetInstance ().RemoveEventListener (SystemEventType.LoadingComplete, Hide);
		Singleton<GameEventSystem>.GetInstance ().RemoveEventListener (SystemEventType.LoadingCompleteInCamp, OnLoadedFromCamp);
	}

	/// <summary>
	/// Sets the flag before Hide, so the later DoHide also switches the sound and dispatches
	/// CampReverseTransition.
	/// </summary>
	void OnLoadedFromCamp (GameEvent evt)
	{
		isFromCamp = true;
		Hide ();
	}

    public override void Init()
    {
        base.Init();
        // Captured once; tutorial mode shifts the tips 400 units up from here, and DoHide puts
        // them back.
        original= tips.GetComponent<RectTransform>().anchoredPosition;
        isTutorial = Singleton<GameStatus>.GetInstance().tutorialDone == 0 && Singleton<GameStatus>.GetInstance().loopMode==0;
        if(isTutorial)
            tips.GetComponent<RectTransform>().anchoredPosition = original+Vector2.up*400;
        else
            tips.GetComponent<RectTransform>().anchoredPosition = original;
    }
	void Update ()
	{
		if (isShow && duration != null) {
			duration.Tick (Time.deltaTime);
		}

		if (isHide 
            && duration != null && duration.IsExpired()) {
			// A Hide that arrives after the counter has already run out closes on the next frame,
			// while an earlier one waits.
			if (!isTutorial) {
				DoHide ();
			} else {
				// Clears any "Reset" trigger left pending from an earlier DoHide, so it cannot
				// compete with "Leave".
				GetComponent<Animator> ().ResetTrigger ("Reset");
				GetComponent<Animator> ().SetTrigger ("Leave");
				duration.Reset (float.MaxValue);
			}
		}
	}

	IEnumerator _DelayShowHand ()
	{
		yield return new WaitForSeconds (1f);
		Panel<TutorialPanel>.GetInstance ().Show ();
		Panel<TutorialPanel>.GetInstance ().Loop ();
	}
	/// <summary>
	/// base.Show runs on every call, but the setup runs only when not already showing, so a
	/// repeated LoadingStart neither restarts the timer nor changes the tip.
	/// </summary>
	public override void Show ()
	{
		base.Show ();
		if (!isShow) {
            isTutorial = Singleton<GameStatus>.GetInstance().tutorialDone == 0 && Singleton<GameStatus>.GetInstance().loopMode==0;
            if (isTutorial) {
				StartCoroutine (_DelayShowHand ());
			}
			isShow = true;
			isHide = false;
			time = isTutorial?2.5f:minTime;
			duration = new Counter (time);
			GetComponent<Animator> ().SetBool ("Tutorial", isTutorial);
			// With an empty tipKeys list no text is set, not even the tutorial text; Random.Range
			// on ints excludes the upper bound, so three keys give an index of 0 to 2.
			if (tips && tipKeys.Count > 0) {
				tips.supportRichText = true;
				if (isTutorial) {
					tips.text = Singleton<TextManager>.GetInstance ().GetText (tutorialKey);
					tips.GetComponent<RectTransform>().anchoredPosition = original+Vector2.up * 400;
				} else {
					tips.text = Singleton<TextManager>.GetInstance ().GetText (tipKeys [Random.Range (0, tipKeys.Count)]);
					tips.GetComponent<RectTransform>().anchoredPosition = original;
				}
			}
		}
	}

	/// <summary>
	/// Clears every flag and the counter, so the next Show starts fresh.
	/// </summary>
	public void DoHide ()
	{
		GetComponent<Animator> ().SetTrigger ("Reset");
		tips.GetComponent<RectTransform>().anchoredPosition = original;
		isShow = false;
		isHide = false;
		duration = null;
		if (isFromCamp) {
			isFromCamp = false;
            MonoSingleton<SoundManager>.GetInstance().ChangeToInGame();
            Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.CampReverseTransition);
		}
		gameObject.SetActive (false);
	}

	public override void Hide ()
	{
		if (isHide)
			return;
		isHide = true;
	}
}
