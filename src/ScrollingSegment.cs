/*
 * One stretch of a conveyor. It keeps the heads whose solid Sticker-layer colliders are inside its
 * trigger and registers them with the parent ScrollingEntity, which calls Contain to decide which
 * heads stay tracked and reads direction as its heading.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollingSegment : Device {
	public Vector2 direction = Vector2.zero;
	List<Header> heads = new List<Header>();

	void OnTriggerEnter2D(Collider2D collider){
		if(MonoSingleton<Player>.GetInstance ().disabled)
			return;
		if(!collider.isTrigger && collider.gameObject.layer == LayerMask.NameToLayer("Sticker")){
			Header header = collider.GetComponentInParent<Header>();
			GetComponentInParent<ScrollingEntity>().AddTracking(header);
			if(!heads.Contains(header))
				heads.Add(header);
		}
	}

	/// <summary>
	/// Stay repeats the registration, so heads that were already inside while the player was
	/// disabled are picked up once it is enabled.
	/// </summary>
	void OnTriggerStay2D(Collider2D collider){
		if(MonoSingleton<Player>.GetInstance ().disabled)
			return;
		if(!collider.isTrigger && collider.gameObject.layer == LayerMask.NameToLayer("Sticker")){
			Header header = collider.GetComponentInParent<Header>();
			GetComponentInParent<ScrollingEntity>().AddTracking(header);
			if(!heads.Contains(header))
				heads.Add(header);
		}
	}

	public bool HasAny(){
		return heads.Count > 0;
	}

	public bool Contain(Header h){
		return heads.Contains(h);
	}

	/// <summary>
	/// Exit ignores the disabled check, so heads leave this list even then; the parent's LateUpdate
	/// pruning removes their tracking.
	/// </summary>
	void OnTriggerExit2D(Collider2D collider){
		if(!collider.isTrigger && collider.gameObject.layer == LayerMask.NameToLayer("Sticker")){
			Header header = collider.GetComponentInParent<Header>();
			if(heads.Contains(header))
				heads.Remove(header);
		}
	}
}
