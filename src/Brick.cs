/*
 * A brick with hit points. Each Break call removes one point: above zero it spawns hit drops and
 * punches the normal visual, and at zero it spawns broken drops and a particle, fires OnBroken,
 * and swaps to the broken visual. Awake caches visual scales and loads a drop-group prefab into a
 * static field shared by all bricks. Start shows the brick already broken, with no drops or
 * sounds, when its segment lies before the current visited index.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class Brick : CopyableBase {
	public int hitPoint = 5;
	[HideInInspector]
	public int realHitPoint;
	public int hitMinDropCount = 1;
	public int hitMaxDropCount = 1;
	public int brokenMinDropCount = 1;
	public int brokenMaxDropCount = 1;
	public List<DropItem> hitDropList = new List<DropItem>();
	public List<DropItem> brokenDropList = new List<DropItem>();
	public GameObject brokenState;
	public GameObject normalState;
	public GameObject particle;
	public string SE_brick_broken;
	public string SE_brick_hit;
	public List<EventDelegate> OnBroken = new List<EventDelegate>();

	static GameObject dropGroupPrototype;

	Vector3 originalScale;
	Vector3 normalScale;
	int count;
	WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();

	void Awake()
	{
		realHitPoint = hitPoint;
		brokenState.gameObject.SetActive(false);
		// Scales are saved before any punch so Break can restore them and restart the punch
		// without the sizes compounding.
		originalScale = brokenState.transform.localScale;
		normalScale = normalState.transform.localScale;
		if(dropGroupPrototype == null)
			dropGroupPrototype = Resources.Load("Prefabs/System/DropGroup") as GameObject;
	}

	void Start()
	{
		Check();
	}

	public void Check()
	{
		var segment = GetComponentInParent<ProcedureSegment>();
		// Bricks outside any ProcedureSegment are never pre-broken here.
		if(segment && segment.seq < MonoSingleton<ProcedureManager>.GetInstance().GetCurrentVisitedIndex())
			Broken();
	}

	public void Enter()
	{
		var hsv = GetComponentInChildren<_2dxFX_HSV>();
		if(hsv)
		{
			hsv._ValueBrightness = 1.1f;
			hsv.ActiveChange = true;
		}
		count++;
	}
	
	/// <summary>
	/// Unlike Device.Leave, this restores brightness 1 at once, whatever count is.
	/// </summary>
	public void Leave()
	{
		var hsv = GetComponentInChildren<_2dxFX_HSV>();
		if(hsv)
		{
			hsv._ValueBrightness = 1;
			hsv.ActiveChange = true;
		}
		count--;
	}

	public override void Copy(CopyableBase copy)
	{
		if(copy)
		{
			var brick = copy.GetComponent<Brick>();
			if(brick)
			{
				hitPoint = brick.hitPoint;
				hitMinDropCount = brick.hitMinDropCount;
				hitMaxDropCount = brick.hitMaxDropCount;
				brokenMinDropCount = brick.brokenMinDropCount;
				brokenMaxDropCount = brick.brokenMaxDropCount;
				
				// Copies into new lists so adding to or removing from one brick's list leaves the
				// other's unchanged.
				hitDropList = new List<DropItem>(brick.hitDropList.ToArray());
				brokenDropList = new List<DropItem>(brick.brokenDropList.ToArray());
			}
		}
	}

	void OnDestroy()
	{
		hitDropList.Clear();
		brokenDropList.Clear();
		
		brokenState = null;
		normalState = null;
		hitDropList = null;
		normalState = null;
	}
	
	public virtual void Broken()
	{
		realHitPoint = 0;
		normalState.gameObject.SetActive(false);
		brokenState.gameObject.SetActive(true);
	}

	public virtual void HitDrop()
	{
		if(hitDropList.Count > 0)
		{
			// Spawns the drop group under the segment root at the brick's position; nothing spawns
			// when the list is empty.
			var go = Instantiate<GameObject>(dropGroupPrototype, ProcedureSegment.GetSegmentRoot(transform));
			go.transform.position = transform.position;
			go.GetComponent<DropGroup>().Drop(hitDropList, hitMinDropCount, hitMaxDropCount, false);
		}
	}

	public virtual void BrokenDrop()
	{
		if(brokenDropList.Count > 0)
		{
			var go = Instantiate<GameObject>(dropGroupPrototype, ProcedureSegment.GetSegmentRoot(transform));
			go.transform.position = transform.position;
			go.GetComponent<DropGroup>().Drop(brokenDropList, brokenMinDropCount, brokenMaxDropCount, false);
		}

		// The particle and the OnBroken callbacks run even when there are no broken drops.
		AddParticle();

		EventDelegate.Execute(OnBroken);
	}

	public void AddParticle()
	{
		if(particle)
		{
			var instance = GameObject.Instantiate(particle, transform);

			var syncDirections = instance.GetComponentsInChildren<SyncPosition>();
			if(syncDirections != null) {
				for (int i = 0; i < syncDirections.Length; i++) {
					var main = syncDirections[i].GetComponent<ParticleSystem>().main;
					// Negates the signed z angle: z 30 gives -30, and z 300 gives 60; the result
					// goes to startRotation in radians.
					var degree = transform.localEulerAngles.z > 180 ? 360 - transform.localEulerAngles.z : -transform.localEulerAngles.z;
					main.startRotation = degree * Mathf.Deg2Rad;
				}
			}

			instance.transform.localPosition = Vector3.zero;
		}
	}
	
	public void Shake()
	{
		MonoSingleton<SoundManager>.GetInstance().TriggerLight();
	}

	public IEnumerator _Punch(GameObject target)
	{
		// Waits until the end of the frame before the light trigger and the 1.2 punch on the given
		// visual.
		yield return endOfFrame;
		this.Shake();
		iTween.PunchScale(target.gameObject, new Vector3(1.2f, 1.2f, 0), 1);
	}

	public virtual void Break()
	{
		// Hitting a brick that is already broken only plays the player's ground sound.
		if(realHitPoint <= 0)
		{
			MonoSingleton<SoundManager>.GetInstance().PlaySound(MonoSingleton<Player>.GetInstance().SE_player_ground, gameObject);
			return;
		}
		// Example: hitPoint 2 means the first call leaves 1 and takes the hit branch, and the
		// second leaves 0 and breaks it.
		realHitPoint--;
		if(realHitPoint <= 0)
		{
			Singleton<AchievementManager>.GetInstance().TriggerEvent(AchievementEvent.BreakBrick, gameObject);
			BrokenDrop();
			normalState.gameObject.SetActive(false);
			brokenState.gameObject.SetActive(true);
			MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_brick_broken, gameObject);
			iTween.Stop(brokenState);
			brokenState.transform.localScale = originalScale;
			StartCoroutine(_Punch(brokenState));
		}
		else
		{
			HitDrop();
			MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_brick_hit, gameObject);
			iTween.Stop(normalState);
			normalState.transform.localScale = normalScale;
			StartCoroutine(_Punch(normalState));
		}
	}
}
