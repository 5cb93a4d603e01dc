/*
 * Moves a player head along a conveyor made of child segments. Segments report heads entering them
 * through AddTracking. When the player's locked head is among the tracked ones, FixedUpdate pins
 * this object's own circle sticker on it, locks the player to it and then pushes the sticker by
 * direction × speed each step. LateUpdate takes its direction from the segment under the locked
 * head and drops heads that no segment still holds. The slip-end event clears the lock so that a
 * later step may pin again.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollingEntity : MonoBehaviour {
	public float speed = 1;
	public Vector2 direction = Vector2.down;
	Sticker sticker1;
	/// <summary>
	/// Heads currently on the conveyor, held without duplicates.
	/// </summary>
	List<Header> headers = new List<Header>();
	List<ScrollingSegment> segments;

	/// <summary>
	/// lockedHeader is the head the sticker is pinned to; lastLocked stops the same head from being
	/// pinned again every step.
	/// </summary>
	Header lockedHeader;
	Header lastLocked;

	public void Revert(){
		direction = -direction;
	}

	void Start(){
    	// The sticker is created as a child at the local origin, so it travels with this object
    	// until FixedUpdate moves it.
    	sticker1 = Object.Instantiate(Resources.Load("Prefabs/System/CircleSticker") as GameObject, transform).GetComponent<Sticker>();
		sticker1.name = "Stick1";
		sticker1.transform.localPosition = Vector3.zero;
    	Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.Player_Slip_End, OnSlipEnd);
		segments = new List<ScrollingSegment> (GetComponentsInChildren<ScrollingSegment> ());
	}

	void OnSlipEnd(GameEvent evt){
		if(headers.Count > 0){
			// Clearing both lets FixedUpdate pin the sticker again on the player's locked head;
			// nothing changes while no head is tracked.
			lastLocked = null;
			lockedHeader = null;
		}
	}

	void OnDestroy(){
		Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.Player_Slip_End, OnSlipEnd);
		if(segments != null){
			segments.Clear();
			segments = null;
		}
		if(headers != null){
			headers.Clear();
			headers = null;
		}
	}

	void LateUpdate(){
		if (MonoSingleton<Player>.GetInstance ().disabled){
			return;
		}
		Camera mainCamera = MonoSingleton<CameraManager>.GetInstance().mainCamera;
		// The ray through the locked head's screen point finds the segment under that head on the
		// OnlySticker layer; segments of other conveyors are ignored.
		Vector2 screenPos = mainCamera.WorldToScreenPoint (MonoSingleton<Player>.GetInstance ().GetLockedHeader<Header> ().transform.position);
		Ray ray = mainCamera.ScreenPointToRay (screenPos);
		int barMask = 1 << LayerMask.NameToLayer ("OnlySticker");
		RaycastHit2D hit = Physics2D.GetRayIntersection (ray, 100f, barMask);
		if (hit && hit.collider) {
			ScrollingSegment segment = hit.collider.GetComponent<ScrollingSegment> ();
			if (segment != null && segments.Contains(segment)) {
				direction = segment.direction;
			}
		}
		if (segments != null) {
			// i only advances when the head is kept, because RemoveTracking shrinks the list in
			// place.
			for(int i=0; i<headers.Count; ){
				bool hasSegment = false;
				for(int j=0; j<segments.Count; ++j){
					if(segments[j].Contain(headers[i])){hasSegment = true;break;}
				}
				if(!hasSegment){
					RemoveTracking(headers[i]);
					continue;
				}
				++i;
			}
		}
	}

	void FixedUpdate(){
		if(MonoSingleton<Player>.GetInstance().disabled)
			return;

		for(int i=0; i<headers.Count; ++i){
			if( headers[i] == MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>() && lastLocked != MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>()){
				lastLocked = MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>();
				if(lockedHeader){
					lockedHeader.RemoveInteractiveOn(sticker1);
				}
				lockedHeader = lastLocked;
				lockedHeader.CanStick();
				Sticker topSticker = lockedHeader.GetTopInteractiveSticker();
				// If another sticker is on top of the head, the step ends here without moving the
				// sticker.
				if(topSticker != null && topSticker != sticker1)
					return;
				Vector3 pos = lockedHeader.transform.position;
				pos.z = transform.position.z;
				sticker1.transform.position = pos;
				lockedHeader.AddInteractiveOn(sticker1);
				MonoSingleton<Player>.GetInstance().Lock(MonoSingleton<Player>.GetInstance().GetLockedHeader<Rigidbody2D>());
			}
		}
		if(lockedHeader){
			// Example: speed 1, direction down and a 0.02 s step move the sticker 0.02 units down.
			sticker1.controller.MovePosition(sticker1.controller.position + direction * speed * Time.deltaTime);
		}
	}

	public void ChangeDirection(Vector2 d){
		direction = d;
	}

	public void AddTracking(Header h){
		if(MonoSingleton<Player>.GetInstance ().disabled)
			return;
		if(h){
			// The sticker is attached on every call, even for a head already in the list.
			h.AddInteractiveOn(sticker1);
		}
		if(h && !headers.Contains(h)){
			headers.Add(h);
		}
	}

	public void RemoveTracking(Header h){
		if(MonoSingleton<Player>.GetInstance ().disabled)
			return;
		if(h && headers.Contains(h)){
			headers.Remove(h);
			h.RemoveInteractiveOn(sticker1);
			if(lockedHeader == h){
				lockedHeader = null;
			}
		}
	}

	void OnTriggerEnter2D(Collider2D collider){
		if(MonoSingleton<Player>.GetInstance ().disabled)
			return;
		if(!collider.isTrigger && collider.gameObject.layer == LayerMask.NameToLayer("Sticker")){
			Header header = collider.GetComponentInParent<Header>();
			AddTracking(header);
		}
	}

	void OnTriggerExit2D(Collider2D collider){
		if(MonoSingleton<Player>.GetInstance ().disabled)
			return;
		if(!collider.isTrigger && collider.gameObject.layer == LayerMask.NameToLayer("Sticker")){
			Header header = collider.GetComponentInParent<Header>();
			RemoveTracking(header);
		}
	}
}
