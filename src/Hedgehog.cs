using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// The hedgehog bosses' skeleton: a hurt or unshield clip plays once and falls back to the shield
/// pose while shielded, else to idle. Rolling drops the shield.
/// </summary>
public class Hedgehog : Creature
{
	public string idleAnim = "idle";
	public string hurtAnim = "hurt";
	public string shieldAnim = "shield";
	public string unShieldAnim = "unshield";
	public string stunAnim = "stun";
	public string rollAnim = "roll";
	private SkeletonAnimation anim;
	private bool inShield;
	private string current;

	public override void Init()
	{
		base.Init();
		anim = GetComponentInChildren<SkeletonAnimation>();
	}

	public bool IsShield()
	{
		return inShield;
	}

	public override void Hurt()
	{
		Play(hurtAnim, false);
	}

	/// <summary>
	/// During a hurt clip the shield pose waits for the clip to end.
	/// </summary>
	public void Shield()
	{
		inShield = true;
		if (current != hurtAnim)
		{
			Play(shieldAnim, true);
		}
	}

	public void UnShield()
	{
		inShield = false;
		Play(unShieldAnim, false);
	}

	public void Stun()
	{
		Play(stunAnim, true);
	}

	/// <summary>
	/// Keeps a roll already playing unless restart is set.
	/// </summary>
	public void Roll(bool restart = false)
	{
		inShield = false;
		if (restart || current != rollAnim)
		{
			Play(rollAnim, true);
		}
	}

	void Play(string name, bool loop)
	{
		current = name;
		if (anim)
		{
			anim.AnimationState.SetAnimation(0, name, loop);
			if (!loop)
			{
				anim.AnimationState.GetCurrent(0).Complete += OnComplete;
			}
		}
	}

	void OnComplete(TrackEntry trackEntry)
	{
		trackEntry.Complete -= OnComplete;
		if (current == hurtAnim || current == unShieldAnim)
		{
			Play(inShield ? shieldAnim : idleAnim, true);
		}
	}
}
