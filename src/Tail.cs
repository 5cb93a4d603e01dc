/*
 * Animates a tail creature with a Spine skeleton and an eye Animator. Escape switches to the fast
 * looping animation and sets Fear, while Idle switches back to the slow loop and restarts
 * backCounter. Update clears Fear once that two-second counter has expired while the tail is idle.
 * Dead plays the death animation once and sets Die.
 */
using UnityEngine;
using Spine.Unity;

public class Tail : Creature
{
    SkeletonAnimation anim;
	Animator animator;
    bool feared = false;
    Counter backCounter = new Counter(2f);
    bool inIdle = true;

    public string deadAnim = "shrink";
    public string escapeAnim = "fast";
    public string idleAnim = "slow";

	public override void Init ()
	{
        base.Init();
        anim = GetComponentInChildren<SkeletonAnimation>();
		Eye eye = GetComponentInChildren<Eye>();
		// Init needs an Eye among the children, because the Animator is taken from it.
		animator = eye.GetComponent<Animator>();
    }

    public override void Dead ()
    {
        if (anim)
        {
            anim.AnimationState.SetAnimation(0, deadAnim, false);
        }
		
		if (animator)
		{
			animator.SetBool("Die", true);
		}
    }

    public override void Idle ()
    {
        base.Idle();

        // The inIdle guards in Idle and Escape change the animation only on a real switch, so
        // repeated calls don't restart the loop.
        if (!inIdle)
        {
            if (anim)
            {
                anim.AnimationState.SetAnimation(0, idleAnim, true);
            }

            inIdle = true;
            backCounter.Reset();
        }
    }

    void Update ()
    {
        backCounter.Tick(Time.deltaTime);

        if (backCounter.IsExpired() && inIdle && feared)
        {
			if (animator)
			{
				animator.SetBool("Fear", false);
			}
            feared = false;
        }
    }

    public void Escape ()
    {
        if (inIdle)
        {
            if (anim)
            {
                anim.AnimationState.SetAnimation(0, escapeAnim, true);
            }

            inIdle = false;
            feared = true;

			if (animator)
			{
				animator.SetBool("Fear", true);
			}
        }
    }
}
