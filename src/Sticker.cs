/*
 * Tracks which Header objects overlap this kinematic, trigger-only ground, and runs
 * inspector-assigned event lists as they enter, leave, stick and unstick. Awake makes the body
 * kinematic, and Start turns every attached Collider2D into a trigger, so contacts arrive only
 * through the trigger callbacks. Those callbacks accept non-trigger colliders on the "Sticker"
 * layer and keep each Header once in a private list. They mirror that membership by calling the
 * Header's AddInteractiveOn and RemoveInteractiveOn. Sticked and UnSticked are called from outside
 * to flip the sticked flag and fire their events.
 */
#pragma warning disable 0618
using UnityEngine;
using System.Collections.Generic;
using Shapes;

/// <summary>
/// Handles interaction of Ground objects on the field.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class Sticker : MonoBehaviour
{

	public Rigidbody2D controller;
	[HideInInspector]
	public int
		stickTimes;
	[HideInInspector]
	public
	bool 
		sticked;
	/// <summary>
	/// Each list runs only when it has entries; every list is cleared and set to null in OnDestroy,
	/// so none may be used after that.
	/// </summary>
	public List<EventDelegate> OnSticked = new List<EventDelegate>();
	public List<EventDelegate> OnTimesChange = new List<EventDelegate>();
	public List<EventDelegate> OnUnSticked = new List<EventDelegate>();
	public List<EventDelegate> OnEnter = new List<EventDelegate>();
	public List<EventDelegate> OnLeave = new List<EventDelegate>();
	public bool canStick = true;
	/// <summary>
	/// Check whether Player can spawn footpoint on this ground.
	/// </summary>
	public bool produceFootprint = true;
	/// <summary>
	/// How many times player can stick on this object
	/// </summary>
	public int limitTimes = -1;
	/// <summary>
	/// Headers currently inside the trigger, each held at most once; membership decides whether
	/// enter and exit notify the Header and fire OnEnter or OnLeave.
	/// </summary>
	List<Header> headers = new List<Header>();

	/// <summary>
	/// This method was invoked when Player sticked on this object.
	/// </summary>
	public void Sticked()
	{
		sticked = true;
		if(OnSticked.Count > 0){
			EventDelegate.Execute(OnSticked);
		}
		// Incremented after OnSticked runs, so those handlers still see the previous count while
		// OnTimesChange handlers see the new one.
		stickTimes++;
		if(OnTimesChange.Count > 0){
			EventDelegate.Execute(OnTimesChange);
		}
	}

	void OnDestroy(){
		OnSticked.Clear();OnTimesChange.Clear();OnUnSticked.Clear();OnEnter.Clear();OnLeave.Clear();
		OnSticked = OnTimesChange = OnUnSticked = OnEnter = OnLeave = null;
		headers.Clear();headers = null;
	}

	/// <summary>
	/// This method was invoked when Player start slipping on this object.
	/// </summary>
	public void UnSticked()
	{
		sticked = false;
		if(OnUnSticked.Count > 0){
			EventDelegate.Execute(OnUnSticked);
		}
	}

	void Awake()
	{
		if(controller == null){
			controller = this.GetComponent<Rigidbody2D>();
		}
		if (this.GetComponent<Rigidbody2D>()) {
			this.GetComponent<Rigidbody2D>().isKinematic = true;
		}
	}

    void Start()
    {
        Collider2D[] colliders = GetComponents<Collider2D>();
        if (colliders != null)
        {
            for (int i = 0, max = colliders.Length; i < max; i++)
            {
                colliders[i].isTrigger = true;
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collider){
		if (!this.gameObject.activeInHierarchy) {
			return;
		}
		if (!collider.isTrigger && collider.gameObject.layer == LayerMask.NameToLayer("Sticker")) {
			Header h = collider.GetComponentInParent<Header>();
			if (!headers.Contains(h)) {
				headers.Add(h);
				h.AddInteractiveOn(this);
				if (OnEnter.Count > 0) {
					EventDelegate.Execute(OnEnter);
				}
			}
		}
	}

	void OnTriggerStay2D(Collider2D collider){
		if (!this.gameObject.activeInHierarchy) {
			return;
		}
		if (!collider.isTrigger && collider.gameObject.layer == LayerMask.NameToLayer("Sticker")) {
			Header h = collider.GetComponentInParent<Header>();
			if (!headers.Contains(h)) {
				headers.Add(h);
				h.AddInteractiveOn(this);
				if (OnEnter.Count > 0) {
					EventDelegate.Execute(OnEnter);
				}
			}
		}
	}

	void OnTriggerExit2D(Collider2D collider){
		if (!this.gameObject.activeInHierarchy) {
			return;
		}
		if (!collider.isTrigger && collider.gameObject.layer == LayerMask.NameToLayer("Sticker")) {
			Header h = collider.GetComponentInParent<Header>();
			if (headers.Contains(h)) {
				headers.Remove(h);
				h.RemoveInteractiveOn(this);
				if (OnLeave.Count > 0) {
					EventDelegate.Execute(OnLeave);
				}
			}
		}
	}

}
