#pragma warning disable 0618
using UnityEngine;
using System.Collections.Generic;
using Shapes;

/// <summary>
/// Tap Button on the field, it can be spawned by TapButtonSegment.
/// </summary>
public class TapButton : Device
{
	/// <summary>
	/// The food type this button contributes to.
	/// </summary>
	public FoodType type;
	/// <summary>
	/// The normal or unpresssed graphic.
	/// </summary>
	public GameObject normalState;
	/// <summary>
	/// The taped or pressed graphic.
	/// </summary>
	public GameObject tapedState;
	/// <summary>
	/// The particle prefab will added when tap the button.
	/// </summary>
	public GameObject particle;
	/// <summary>
	/// This string was played by SoundMananger.PlaySound when tap an active button.
	/// </summary>
	public string SE_OnTaped;
	public List<EventDelegate> OnPressed = new List<EventDelegate>();
	public List<EventDelegate> OnReleased = new List<EventDelegate>();
	/// <summary>
	/// Will recover to normal state after this granularity of time
	/// </summary>
	public float recoverTime = -1;
	Counter recoverDuration;
	bool pressed;
	List<Header> interactiveOn = new List<Header>();
	/// <summary>
	/// Show the time indicator bar above this button.
	/// </summary>
	public bool showTimeCounter;
	/// <summary>
	/// The position the time indicator position on , if null use the TapButton it self.
	/// </summary>
	public GameObject timePositionOn;
	TimeIndicator indicator;

	public override void Copy (CopyableBase copy)
	{
		base.Copy (copy);
		if(copy){
			TapButton tb = copy.GetComponent<TapButton> ();
			if (tb) {
				recoverTime = tb.recoverTime;
				type =  tb.type;
				timePositionOn = tb.timePositionOn;
				showTimeCounter = tb.showTimeCounter;
			}
		}
	}

	public override void AddFootPrint (UnityEngine.GameObject fp)
	{
		base.AddFootPrint (fp);
		// Modify footprint position
		Transform body = transform.Find ("Body");
		if (body) {
			fp.transform.parent = body;
			// The footprint is moved to z = -0.1 under Body, so it stays a little in front of the
			// button body and moves with it.
			fp.transform.localPosition = new Vector3 (fp.transform.localPosition.x, fp.transform.localPosition.y, -0.1f);
		}
	}

	void Start()
	{
		recoverDuration = new Counter (recoverTime);
		// Stand for an interval without constrain time
		recoverDuration.Clamp ();
		tapedState.gameObject.SetActive (false);
		if (timePositionOn == null) {
			timePositionOn = this.gameObject;
		}
		if (showTimeCounter) {
			// The indicator is parented to the segment root, not to the button, so it is not
			// scaled or rotated with the button.
			indicator = Instantiate (Resources.Load ("Prefabs/UI/TimeIndicator") as GameObject, ProcedureSegment.GetSegmentRoot(this.transform))
				.GetComponent<TimeIndicator> ();
			if (indicator) {
				indicator.Init (timePositionOn);
				indicator.gameObject.SetActive (false);
			}
		}
	}

	void Update()
	{
		// The recovery countdown runs only while pressed and only when recoverTime is positive;
		// otherwise the button stays pressed.
		if (recoverTime > 0 && pressed) {
			recoverDuration.Tick (Time.deltaTime);
			if (indicator) {
				// The progress goes down as time passes, for example a 4 s recoverTime at 1 s
				// shows 0.75.
				indicator.SetProgress (1 - recoverDuration.Percent());
			}
			if (recoverDuration.IsExpired ()) {
				recoverDuration.Reset ();
				Leaved (true);
			}
		}
	}

	/// <summary>
	/// This method was invoked when taped the TapButton.
	/// </summary>
	public void Taped(){
		// A tap on an already pressed button only plays the ground sound and does not fire
		// OnPressed again.
		if (normalState.activeInHierarchy) {
			EventDelegate.Execute (OnPressed);
			normalState.SetActive (false);
			tapedState.SetActive (true);
			iTween.PunchScale (tapedState, Vector3.one, 1);
			MonoSingleton<SoundManager>.GetInstance ().TriggerLight ();
			pressed = true;
			if (indicator&&recoverTime > 0) {
				indicator.gameObject.SetActive (true);
			}
			MonoSingleton<SoundManager>.GetInstance ().PlaySound(SE_OnTaped, this.gameObject);
			AddParticle ();
		} else {
			MonoSingleton<SoundManager>.GetInstance ().PlaySound (MonoSingleton<Player>.GetInstance ().SE_player_ground, this.gameObject);
		}
	}
	/// <summary>
	/// Spawn a particle prefab on itself.
	/// </summary>
	public void AddParticle(){
		if (particle) {
			GameObject p = Instantiate (particle, this.transform);
			SyncPosition[] syncs = p.GetComponentsInChildren<SyncPosition> ();
			if (syncs != null) {
				for (int i = 0; i < syncs.Length; i++) {
					var main = syncs [i].GetComponent<ParticleSystem> ().main;
					var startRotationSetting = main.startRotation;
					// The z angle is turned into a counter rotation. For example, 30 gives -30 and
					// 330 gives 30, so the particles cancel the button's tilt.
					float deg = transform.localEulerAngles.z>180?360- transform.localEulerAngles.z:- transform.localEulerAngles.z;
					main.startRotation = deg * Mathf.Deg2Rad;
				}
			}
			p.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Recover the TapButton to normal state.
	/// </summary>
	public void Recover(){
		normalState.SetActive (true);
		tapedState.SetActive (false);
		iTween.PunchScale (normalState,Vector3.one,1);
		pressed = false;
		if (indicator) {
			indicator.gameObject.SetActive (false);
		}
		// Recover also forgets every Header that was registered on this button.
		if (interactiveOn != null) {
			interactiveOn.Clear ();
		}
	}

	void OnDestroy(){
		interactiveOn.Clear ();
		OnPressed.Clear ();
		OnReleased.Clear ();
	}

	public void Leaved(bool recover){
		// A false argument does nothing, so only a true call fires OnReleased and restores the
		// normal state.
		if (recover) {
			EventDelegate.Execute (OnReleased);
			Recover ();
		}
	}
}
