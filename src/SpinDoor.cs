/*
 * Ties a Windmill-driven spinning door's sounds to its view state and lets it be paused, toggled
 * or broken. The enter sound plays only while Windmill is enabled. Stop disables Windmill for
 * pauseTime, then re-enables it and replays the enter sound unless the player is dead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpinDoor : Creature {
	public float pauseTime = 2.0f;
	private WaitForSeconds waitSeconds;
	
	public string SE_on_EnterView;
	public string SE_on_LeaveView;
	
	public override void Init() {
		base.Init();
		
		waitSeconds = new WaitForSeconds(pauseTime);
	}
	
	public override void OnEnterView() {
		base.OnEnterView();
		
		if (GetComponent<Windmill>() && GetComponent<Windmill>().enabled && this.rigdBody) {
			MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_on_EnterView, this.rigdBody.gameObject);
		}
	}
	
	public override void OnLeaveView() {
		base.OnLeaveView();
		
		if (this.rigdBody) {
			MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_on_LeaveView, false, this.rigdBody.gameObject);
		}
	}

	public void Break() {
		OnLeaveView();
		if (this.rigdBody) {
			Collider2D[] colliders = this.rigdBody.GetComponentsInChildren<Collider2D>();
			if (colliders != null) {
				for (int i = 0; i < colliders.Length; i ++) {
					colliders[i].isTrigger = true;
				}
			}
		}
		// Dropping rigdBody makes the later sound calls in this class do nothing.
		this.rigdBody = null;
	}
	
	public void Stop() {
		// Coroutines can't start on an inactive object.
		if (gameObject && gameObject.activeInHierarchy) {
			StartCoroutine(_Stop());
		}
	}

	public void Activate() {
		GetComponent<Windmill>().enabled = true;
		if (inView) {
			OnEnterView();
		}
	}

	public void UnActivate() {
		GetComponent<Windmill>().enabled = false;
		// This also cancels a pending restart from Stop.
		StopAllCoroutines();
		OnLeaveView();
	}
	
	private void OnDestroy() {
		OnLeaveView();
		StopAllCoroutines();
	}
	
	private IEnumerator _Stop() {
        if (GetComponent<Windmill>()) {
            GetComponent<Windmill>().enabled = false;
        }
		OnLeaveView();

		yield return waitSeconds;
		// A dead player leaves the door stopped.
		if (!MonoSingleton<Player>.GetInstance().isDead) {
            if (GetComponent<Windmill>()) {
                GetComponent<Windmill>().enabled = true;
            }
            if (inView) {
                OnEnterView();
            }
        }
	}
}
