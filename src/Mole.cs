/*
 * Animates a mole with Spine on track 0. Start plays born with the capsule collider off, then
 * loops idle. Appear plays drillout with the collider on, then loops lookaround. Hurt plays hurt
 * followed by retract. Dead triggers an achievement and plays die, destroying the object when it
 * completes. Completion handlers are detached from the current entry before a new animation is set
 * on it.
 */
using UnityEngine;

using Spine;
using Spine.Unity;


public class Mole : Creature
{
	private SkeletonAnimation anim;

	public string deadAnim = "die";
	public string hurtAnim = "hurt";
	public string idleAnim = "idle";
	public string appearAnim = "drillout";
	public string appearIdle = "lookaround";
	public string leaveAnim = "retract";
	public string bornAnim = "born";

	public override void Hurt()
	{
		if (anim)
		{
			anim.AnimationState.GetCurrent(0).Complete -= OnIdle; 
			anim.AnimationState.GetCurrent(0).Complete -= OnLeave; 
			anim.AnimationState.SetAnimation(0, hurtAnim, false);
			// When hurt completes, OnLeave calls Leave, which plays retract.
			anim.AnimationState.GetCurrent(0).Complete += OnLeave;
		}
	}

	void OnLeave(TrackEntry trackEntry)
	{
		Leave();
	}

	void OnIdle(TrackEntry trackEntry)
	{
		anim.AnimationState.GetCurrent(0).Complete -= OnIdle;
		Idle();
	}

	void OnBorn(TrackEntry trackEntry)
	{
		anim.AnimationState.GetCurrent(0).Complete -= OnBorn;
		anim.AnimationState.SetAnimation(0, idleAnim, true);
	}

	private bool isLeave;
	/// <summary>
	/// isLeave is only ever set to true, so retract plays once and a later Hurt will not replay it.
	/// </summary>
	public void Leave()
	{
		if (isLeave)
		{
			return;
		}

		isLeave = true;

		anim.AnimationState.SetAnimation(0, leaveAnim, false);
	}

	public void Appear()
	{
		if (anim)
		{
			anim.AnimationState.GetCurrent(0).Complete -= OnBorn;
			anim.AnimationState.SetAnimation(0, appearAnim, false);

			anim.AnimationState.GetCurrent(0).Complete += OnIdle;
		}

		CapsuleCollider2D capsuleCollider = GetComponentInChildren<CapsuleCollider2D>();
		if (capsuleCollider)
		{
			capsuleCollider.enabled = true;
		}
	}

	public void ShowUp()
	{
		if (anim)
		{
			anim.AnimationState.SetAnimation(0, bornAnim, false);
			anim.AnimationState.GetCurrent(0).Complete += OnBorn;
		}

		CapsuleCollider2D capsuleCollider = GetComponentInChildren<CapsuleCollider2D>();
		if (capsuleCollider)
		{
			capsuleCollider.enabled = false;
		}
	}

	public override void Idle()
	{
		if (anim)
		{
			anim.AnimationState.SetAnimation(0, appearIdle, true);
		}
	}

	public override void Dead()
	{
		AchievementManager.GetInstance().TriggerEvent(AchievementEvent.KillMole, gameObject);
		if (anim)
		{
			anim.AnimationState.GetCurrent(0).Complete -= OnIdle;
			anim.AnimationState.GetCurrent(0).Complete -= OnDead;
			anim.AnimationState.SetAnimation(0, deadAnim, false);
			// OnDead destroys the whole object when die completes.
			anim.AnimationState.GetCurrent(0).Complete += OnDead;
		}
	}

	public void  OnDead(TrackEntry trackEntry)
	{
		anim.AnimationState.GetCurrent(0).Complete -= OnDead;
		Destroy(gameObject);
	}

	void Awake()
	{
		// anim is fetched in Awake so it is set before Start calls ShowUp.
		anim = GetComponentInChildren<SkeletonAnimation>();
	}

	private float time;

	void Start()
	{
		time = GetComponentInChildren<AcceptDamageInDirection>().time;
		ShowUp();
	}
}
