/*
 * Moves a door panel between a closed and an open pose and fires events when either move finishes.
 * Start captures both poses from firstState and secondState, then destroys secondState, so only
 * firstState moves afterward. Open and Close flip isClosed and reseed the two Counters. Update
 * reads the Counters each frame to interpolate firstState, playing a pending close, then a pending
 * open, or else holding the resting pose. A player hitting the door mid-close, directly or through
 * DoorDetector, sets interupt, and Update then runs the Counters backward instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class Door : CopyableBase {
	public Transform firstState;
	public Transform secondState;


	public bool isClosed = true;
	
	private Counter openDuration;
	private Counter closeDuration;
	/// <summary>
	/// One-second hold that runs after an interrupted motion has unwound; its expiry clears
	/// interupt.
	/// </summary>
	private Counter interuptTime = new Counter(1);

	private Vector3 openPos;
	private Quaternion openRot;
	private Vector3 closePos;
	private Quaternion closeRot;

	public float closeTime = 1;
	public float openTime = 1;

	public List<EventDelegate> OnOpened = new List<EventDelegate>();
	public List<EventDelegate> OnClosed = new List<EventDelegate>();

	public string SE_openDoor;
	public string SE_closeDoor;
	
	private bool interupt = false;
	/// <summary>
	/// Read only in Start, where it flips isClosed after the poses are captured.
	/// </summary>
	private bool opposide = false;

	public void OnCollisionEnter2D(Collision2D collision) {
		// Counts only mid-close, while closeDuration is unexpired; the hold is reset on the first
		// hit only, so repeated contacts don't extend it.
		if (!closeDuration.IsExpired() && collision.gameObject.GetComponentInParent<Player>()) {
			if (!interupt) {
				interuptTime.Reset();
			}
			interupt = true;
		}
	}

	public override void Copy(CopyableBase copy) {
		base.Copy(copy);
		if (copy) {
			Door d = copy.GetComponent<Door>();
			if (d) {
				isClosed = d.isClosed;
				closeTime = d.closeTime;
				openTime = d.openTime;
				firstState.transform.position = d.firstState.transform.position;
				firstState.transform.rotation = d.firstState.transform.rotation;
				secondState.transform.position = d.secondState.transform.position;
				secondState.transform.rotation = d.secondState.transform.rotation;
				firstState.transform.GetComponent<SpriteRenderer>().sprite = d.firstState.transform.GetComponent<SpriteRenderer>().sprite;
			}
		}
	}

	private void OnDestroy() {
        OnOpened.Clear();
        OnClosed.Clear();
		
		OnOpened = null;
		OnClosed = null;
	}

	private void Start () {
		openDuration = new Counter(openTime);
		openDuration.Clamp();
		closeDuration = new Counter(closeTime);
		closeDuration.Clamp();

		if (firstState) {
			GameLayerSet.SetLayer(firstState.gameObject, GameLayer.GameDeskEntity);
		}

		if (secondState) {
			GameLayerSet.SetLayer(secondState.gameObject, GameLayer.GameDeskEntity);
			// firstState's starting pose is taken as the current state, and secondState supplies
			// the other pose.
			if (isClosed) {
				openPos = secondState.position;
				openRot = secondState.rotation;

				closePos = firstState.position;
				closeRot = firstState.rotation;
			} else {
				closePos = secondState.position;
				closeRot = secondState.rotation;

				openPos = firstState.position;
				openRot = firstState.rotation;
			}
            // secondState only marks a pose; from here on firstState is the one object that moves.
            GameObject.Destroy(secondState.gameObject);
		}

		openDuration.duration = openDuration.length;
		closeDuration.duration = closeDuration.length;

		if (opposide) {
			isClosed = !isClosed;
		}
	}

	public void Open() {
		if (isClosed) {
			isClosed = false;
			interupt = false;
			// A close that was a quarter done (Percent 0.25) gives the open 0.75 × length;
			// interupt is cleared so Update runs forward again.
			openDuration.duration = openDuration.length * (1 - closeDuration.Percent());
			closeDuration.duration = closeDuration.length;
			if (!Panel<LoadingPanel>.GetInstance().gameObject.activeInHierarchy) {
				MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_openDoor, false, firstState.gameObject);
			}
		}
	}

	public void Close() {
		if (!isClosed) {
			isClosed = true;
			// Unlike Open, this leaves interupt set, so an interrupted door keeps running
			// backward.
			closeDuration.duration = closeDuration.length * (1 - openDuration.Percent());
			openDuration.duration = openDuration.length;
			if (!Panel<LoadingPanel>.GetInstance().gameObject.activeInHierarchy) {
				MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_closeDoor, false, firstState.gameObject);
			}
		}
	}

	public void ChangeToOpposide() {
		opposide = true;
	}

	private void Update () {
		if (!interupt) {
			if (!closeDuration.IsExpired()) {
				closeDuration.Tick(Time.deltaTime);
				float p = closeDuration.Percent();
				firstState.position = Vector3.Lerp(openPos, closePos, p);
				firstState.rotation = Quaternion.Lerp(openRot, closeRot, p);
				if (closeDuration.IsExpired() && OnClosed.Count > 0) {
					EventDelegate.Execute(OnClosed);
				}
			} else {
				if (!openDuration.IsExpired()) {
					openDuration.Tick(Time.deltaTime);
					float p = openDuration.Percent();
					firstState.position = Vector3.Lerp(closePos, openPos, p);
					firstState.rotation = Quaternion.Lerp(closeRot, openRot, p);
					if (openDuration.IsExpired() && OnOpened.Count > 0) {
						EventDelegate.Execute(OnOpened);
					}
				} else {
					// Both runs are done: pin firstState to the pose matching isClosed.
					if (firstState) {
						firstState.position = isClosed ? closePos : openPos;
						firstState.rotation = isClosed ? closeRot : openRot;
					}
				}
			}
		} else {
			// Interrupted: each unexpired Counter ticks backward, unwinding its motion; once its
			// duration reaches exactly 0 the hold timer starts counting.
			if (!closeDuration.IsExpired()) {
				closeDuration.Tick(-Time.deltaTime);
				float p = closeDuration.Percent();
				firstState.position = Vector3.Lerp(openPos, closePos, p);
				firstState.rotation = Quaternion.Lerp(openRot, closeRot, p);
				if (closeDuration.duration == 0) {
					interuptTime.Tick(Time.deltaTime);
					if (interuptTime.IsExpired()) {
						interupt = false;
					}
				}
			}

			if (!openDuration.IsExpired()) {
				openDuration.Tick(-Time.deltaTime);
				float p = openDuration.Percent();
				firstState.position = Vector3.Lerp(closePos, openPos, p);
				firstState.rotation = Quaternion.Lerp(closeRot, openRot, p);
				if (openDuration.duration == 0) {
					interuptTime.Tick(Time.deltaTime);
					if (interuptTime.IsExpired()) {
						interupt = false;
					}
				}
			}
		}
	}
}
