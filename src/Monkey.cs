using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// The angry monkey king's skeleton: JumpStart plays current stretched over jumpTime, JumpEnd
/// goes back to idle.
/// </summary>
public class Monkey : Creature
{
	public string idleAnim = "idle";
	public string jumpAnim = "jump";
	[HideInInspector]
	public string current;
	[HideInInspector]
	public float jumpTime = 1;
	private SkeletonAnimation anim;

	public override void Init()
	{
		base.Init();
		anim = GetComponentInChildren<SkeletonAnimation>();
		current = idleAnim;
	}

	public void JumpStart()
	{
		if (anim)
		{
			anim.AnimationState.SetAnimation(0, current, false);
			TrackEntry entry = anim.AnimationState.GetCurrent(0);
			entry.timeScale = entry.animation.duration / jumpTime;
		}
	}

	public void JumpEnd()
	{
		current = idleAnim;
		if (anim)
		{
			anim.AnimationState.SetAnimation(0, idleAnim, true);
		}
	}
}
