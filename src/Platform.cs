/*
 * Oscillates an object along axis. Each vibrateTime is split into four stages: out along axis,
 * back, out along the opposite direction, and back. Once delayCounter expires and activated is
 * set, Update advances time, fires the stage's callback list on each stage change, can hold time
 * still for a per-stage reset duration, and can enable the collider only in chosen stages. The
 * stage masks are serialized as ints behind AttributeMask properties.
 */
using UnityEngine;
using System.Collections.Generic;

public class Platform : CopyableBase {
	public float startTime = 0;
	
    private float time = 0;
    private Vector3 originalPos;
    private Counter resetCounter;
    private Counter delayCounter;
	private Rigidbody2D rigidBody;
    private Collider2D colliderBody;
	private List<EventDelegate>[] callbacks;
	private float[] resetDeltas;
	
	[SerializeField] [AttributeProperty("Reset Stage", "reset time will apply on stage")]
	private int _resetInStage = 0;
	public AttributeMask resetInStage {
		get {return (AttributeMask)_resetInStage;}
		set {_resetInStage = (int)value;}
	}

	[SerializeField] [AttributeProperty("Detect Stage", "detect will apply on stage")]
	private int _collideDetectInStage = 0;
	public AttributeMask collideDetectInStage {
		get {return (AttributeMask)_collideDetectInStage;}
		set {_collideDetectInStage = (int)value;}
	}

    public Vector2 axis = Vector2.left;
    public float vibrateTime = 2;
    public float vibrateDistance = 1;
	public float delayTime = 0;
	public float resetTime = 0;
	public float s1ResetTime;
	public float s2ResetTime;
	public float s3ResetTime;
	public float s4ResetTime;

	public List<EventDelegate> OnStageOne = new List<EventDelegate>();
	public List<EventDelegate> OnStageTwo = new List<EventDelegate>();
	public List<EventDelegate> OnStageThree = new List<EventDelegate>();
	public List<EventDelegate> OnStageFour = new List<EventDelegate>();

	private void OnDestroy() {
        OnStageOne.Clear();
        OnStageTwo.Clear();
        OnStageThree.Clear();
        OnStageFour.Clear();
		
		OnStageOne = null;
		OnStageTwo = null;
		OnStageThree = null;
		OnStageFour = null;
		
		callbacks = null;
	}

	public override void Copy(CopyableBase copy) {
		base.Copy(copy);
		if (copy) {
			Platform p = copy.GetComponent<Platform>();
			if (p) {
				axis = p.axis;
				vibrateTime = p.vibrateTime;
				vibrateDistance = p.vibrateDistance;
				startTime = p.startTime;
				activated = p.activated;
				resetInStage = p.resetInStage;
				collideDetectInStage = p.collideDetectInStage;
				delayTime = p.delayTime;
				resetTime = p.resetTime;
				s1ResetTime = p.s1ResetTime;
				s2ResetTime = p.s2ResetTime;
				s3ResetTime = p.s3ResetTime;
				s4ResetTime = p.s4ResetTime;
			}
		}
	}

	public bool activated = true;

	public void Activate() {
		activated = true;
	}

	public void UnActivate() {
		activated = false;
	}

    // Use this for initialization
    void Start () {
        // startTime offsets the phase, so platforms with different values move out of step.
        time = startTime;
        originalPos = transform.localPosition;
		resetCounter = new Counter(resetTime);
		delayCounter = new Counter(delayTime);
		rigidBody = GetComponent<Rigidbody2D>();
        colliderBody = GetComponent<Collider2D>();
		callbacks = new List<EventDelegate>[] {OnStageOne, OnStageTwo, OnStageThree, OnStageFour};
		resetDeltas = new float[] {s1ResetTime, s2ResetTime, s3ResetTime, s4ResetTime};
    }
    
	/// <summary>
	/// Starts at -1 so the first active frame always counts as a stage change.
	/// </summary>
	private int currentStage = -1;

	// Update is called once per frame
	void Update () {
		delayCounter.Tick(Time.deltaTime);
		if (activated && delayCounter.IsExpired()) {
			time += Time.deltaTime;
			
			// Quarter-cycle index; for example vibrateTime 2 and time 1.3 gives quarter 2 and stage 2.
			int quarter = (int)(time / (vibrateTime * 0.25f));
			int stage = quarter % 4;
			if (currentStage != stage) {
				currentStage = stage;
				// Each stage restarts the hold timer at resetTime plus that stage's own delta.
				resetCounter = new Counter(resetTime + resetDeltas[currentStage]);
				if (callbacks[currentStage].Count > 0) {
					EventDelegate.Execute(callbacks[currentStage]);
				}
			}
			
			// The mask is halved first, so bit 1 selects stage 0, bit 2 selects stage 1, and so
			// on; for example 6 halves to 3, which holds stages 0 and 1. While a stage is held,
			// time is pulled back each frame until the reset counter expires.
			if (((_resetInStage / 2) & (int)Mathf.Pow(2, stage)) != 0) {
				resetCounter.Tick(Time.deltaTime);
				if (!resetCounter.IsExpired()) {
					time -= Time.deltaTime;
				}
			}
			
			if (_collideDetectInStage > 0) {
				// Recomputed from the time after any hold, so the collider state matches the stage
				// actually shown.
				quarter = (int)(time / (vibrateTime * 0.25f));
				stage = quarter % 4;
				if (((_collideDetectInStage / 2) & (int)Mathf.Pow(2, stage)) != 0) {
					if (colliderBody) {
						colliderBody.enabled = true;
					}
				} else {
					if (colliderBody) {
						colliderBody.enabled = false;
					}
				}
			}
			
			Vector3 direction = new Vector3(axis.x, axis.y, 0);
			if (stage > 1) {
				direction = new Vector3(-axis.x, -axis.y, 0);
			}
			// This is the fraction through the quarter, reversed on odd stages: vibrateTime 2 and
			// time 1.3 give (1.3 - 1.0) / 0.5 = 0.6, moving out along -axis.
			float percent = (time - quarter * vibrateTime * 0.25f) / (vibrateTime * 0.25f);
			if ((stage & 1) != 0) {
				percent = 1 - percent;
			}

			if (rigidBody) {
				// A zero vibrateTime can make percent infinite; the move is skipped in that case.
				if (!float.IsInfinity(percent)) {
					Vector3 origin = originalPos;
					if (rigidBody.transform.parent) {
						// originalPos is local, while MovePosition takes world coordinates.
						origin = rigidBody.transform.parent.TransformPoint(originalPos);
					}
					rigidBody.MovePosition(origin + direction.normalized * vibrateDistance * percent);
				}
			} else {
				transform.localPosition = originalPos + direction.normalized * vibrateDistance * percent;
			}
		}
	}
}
