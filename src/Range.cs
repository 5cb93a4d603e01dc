/*
 * Tracks 2D trigger colliders on the interactiveLayer layers and raises OnEnterRange and
 * OnLeaveRange as they arrive and leave. Stay events also add colliders that were overlapping but
 * not tracked yet. Each time the counter expires, Update prunes destroyed entries from the list.
 * The queries below read that list to find the nearest target or to check for a live target that
 * can take damage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Range : CopyableBase
{
	public LayerMask interactiveLayer;
	public Action<UnityEngine.Collider2D> OnEnterRange;
	public Action<UnityEngine.Collider2D> OnLeaveRange;
	List<UnityEngine.Collider2D> targets = new List<UnityEngine.Collider2D> ();
	Counter checkRate = new Counter (1);

	/// <summary>
	/// Copies the layer mask and, only when both objects have a CircleCollider2D, the circle radius
	/// from the source's Range.
	/// </summary>
	public override void Copy (CopyableBase copy)
	{
		base.Copy (copy);

		if (copy) {
			Range r = copy.GetComponent<Range> ();
			if (r) {
				interactiveLayer = r.interactiveLayer;
				if (GetComponent<CircleCollider2D> () && r.GetComponent<CircleCollider2D> ()) {
					GetComponent<CircleCollider2D> ().radius = r.GetComponent<CircleCollider2D> ().radius;
				}
			}
		}
	}

	/// <summary>
	/// Returns true on the first matching-layer collider that does not belong to a dead EnemyEntity
	/// and has a child AcceptDamageEntity other than PushEntity, ShakeEntity or
	/// DeviceRepulseEntity.
	/// </summary>
	public bool HasAcceptDamageTarget ()
	{
		for (int i = 0; i < targets.Count; i++) {
			if (targets [i] != null) {
				if ((interactiveLayer.value & 1 << targets [i].gameObject.layer) != 0) {
					EnemyEntity e = targets [i].GetComponentInParent<EnemyEntity> ();
					if (e && e.IsDead ())
						continue;
					AcceptDamageEntity[] accepts = targets [i].GetComponentsInChildren<AcceptDamageEntity> ();
					if (accepts == null || (accepts != null && accepts.Length == 0))
						continue;
					for (int j = 0; j < accepts.Length; j++) {
						if (!(accepts [j] is PushEntity) && !(accepts [j] is ShakeEntity) && !(accepts [j] is DeviceRepulseEntity)) {
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Distance is measured between transform positions, and the result is null when no target is
	/// alive.
	/// </summary>
	public Collider2D GetClosestTarget ()
	{
		float min = float.MaxValue;
		Collider2D retVal = null;
		for (int i = 0; i < targets.Count; i++) {
			if (targets [i] != null) {
				float dVal = Vector2.Distance (targets [i].transform.position, transform.position);
				if (dVal < min) {
					min = dVal;
					retVal = targets [i];
				}
			}
		}

		return retVal;
	}

	/// <summary>
	/// Returns the live list, so callers who change it change what is tracked.
	/// </summary>
	public List<Collider2D> GetColliders ()
	{
		return targets;
	}

	void Update ()
	{
		checkRate.Tick (Time.deltaTime);
		if (checkRate.IsExpired ()) {
			checkRate.Reset ();
			Check ();
		}
	}

	void Check ()
	{
		// Index j and bound i both step back after each removal, so the element that moves into
		// slot j is still checked.
		for (int i = targets.Count, j = 0; j < i; j++) {
			if (targets [j] == null) {
				targets.RemoveAt (j);
				j--;
				i--;
			}
		}
	}

	void OnTriggerEnter2D (Collider2D collider)
	{
		if ((interactiveLayer.value & 1 << collider.gameObject.layer) != 0 && !targets.Contains (collider)) {
			targets.Add (collider);
			if (OnEnterRange != null)
				OnEnterRange (collider);
		}
	}

	void OnTriggerStay2D (Collider2D collider)
	{
		// Catches colliders already overlapping when tracking starts or after they were pruned,
		// and raises OnEnterRange for them as well.
		if ((interactiveLayer.value & 1 << collider.gameObject.layer) != 0 && !targets.Contains (collider)) {
			targets.Add (collider);
			if (OnEnterRange != null)
				OnEnterRange (collider);
		}
	}

	void OnTriggerExit2D (Collider2D collider)
	{
		if ((interactiveLayer.value & 1 << collider.gameObject.layer) != 0 && targets.Contains (collider)) {
			targets.Remove (collider);
			if (OnLeaveRange != null)
				OnLeaveRange (collider);
		}
	}
}
