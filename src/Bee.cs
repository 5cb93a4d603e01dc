/*
 * Drives a Spine-animated bee's animation on track 0 and its looping FMOD idle sound. Hurt and
 * Call play one-shot clips whose Complete handlers switch back to a loop: rush if inRush is set,
 * otherwise idle. Dead removes those handlers, plays the death clip and hides the object when it
 * finishes. Init must run first, because anim is only looked up there and the animation methods
 * skip work while it is null.
 */
using UnityEngine;
using Spine.Unity;

public class Bee : Creature
{
    private SkeletonAnimation anim;

    private bool isDead = false;
    /// <summary>
    /// Set by Rush and cleared by Idle, so Hurt knows which loop to go back to once the hurt clip
    /// ends.
    /// </summary>
    private bool inRush = false;

    public string deadAnim = "die";
    public string hurtAnim = "hurt";
    public string idleAnim = "idle";
    public string rushAnim = "rush";
    public string transAnim = "transform";
    public string callAnim = "call";

    public string SE_loop_start = "Play_Bee_Idle_LP";
    public string SE_loop_end = "Play_Bee_Idle_End";

    public virtual void Trans()
    {
        if (anim)
        {
            anim.AnimationState.SetAnimation(0, transAnim, false);

        }
        // Stops the idle loop sound as soon as the transform clip starts.
        OnLeaveView();
    }

    public virtual void Call()
    {
        if (anim)
        {
            anim.AnimationState.SetAnimation(0, callAnim, false);
            anim.AnimationState.GetCurrent(0).Complete += OnIdle;
        }
    }

    #region FMOD
    public override void OnEnterView()
    {
        base.OnEnterView();

        // No loop sound is started while the player is dead.
        if (Player.GetInstance().isDead)
            return;

        if (rigdBody)
        {
            SoundManager.GetInstance().PlaySound(SE_loop_start, this.rigdBody.gameObject);
        }
    }

    public override void OnLeaveView()
    {

        base.OnLeaveView();

        if (rigdBody)
        {
            SoundManager.GetInstance().PlaySound(SE_loop_end, false, this.rigdBody.gameObject);
        }

        Debug.Log("Bee Leave View");
    }

    public override void OnInView()
    {
        base.OnInView();
        if (this.rigdBody != null)
        {
            SoundManager.GetInstance().UpdateRpc(this.rigdBody.gameObject);
        }
    }

    #endregion

    #region Output
    public override void Dead()
    {
        // Makes Dead run once, so achievements and the stop sound fire only one time.
        if (isDead)
            return;
        isDead = true;
        if (anim)
        {
            // Drops any pending return to idle or rush, so those loops cannot replace the death
            // clip. Removing a handler that was never added does nothing.
            anim.AnimationState.GetCurrent(0).Complete -= OnIdle;
            anim.AnimationState.GetCurrent(0).Complete -= OnRush;
            anim.AnimationState.SetAnimation(0, deadAnim, false);
            anim.AnimationState.GetCurrent(0).Complete += OnDead;
            // Resetting TrackTime plays the clip from its first frame.
            anim.AnimationState.GetCurrent(0).TrackTime = 0.0f;
        }

        var flip = GetComponentInChildren<FlipFace>();
        if (flip)
        {
            flip.enabled = false;
        }

        var  shadow = GetComponentInChildren<Shadow>();
        if(shadow)
        {
            shadow.gameObject.SetActive(false);
        }

        AchievementManager.GetInstance().TriggerEvent(AchievementEvent.KillBee, gameObject);
        AchievementManager.GetInstance().TriggerEvent(AchievementEvent.KillEnemy, gameObject);
        this.OnLeaveView();
    }

    void OnDead(Spine.TrackEntry trackEntry)
    {
        if (anim)
        {
            anim.AnimationState.GetCurrent(0).Complete -= OnDead;
            Hide();
        }
    }

    void OnIdle(Spine.TrackEntry trackEntry)
    {
        var flip = GetComponentInChildren<FlipFace>();
        if (flip)
        {
            flip.enabled = true;
        }
        // The handler removes itself before Idle, because once Idle sets a new animation,
        // GetCurrent(0) returns the new entry instead of this one.
        anim.AnimationState.GetCurrent(0).Complete -= OnIdle;
        Idle();
    }

    void OnRush(Spine.TrackEntry trackEntry)
    {
        anim.AnimationState.GetCurrent(0).Complete -= OnRush;
        Rush();
    }

    public override void Hurt()
    {
        FlipFace flip = GetComponentInChildren<FlipFace>();
        if (flip)
        {
            flip.enabled = false;
            flip.FaceTo(Player.GetInstance().GetLockedHeader<Header>().transform.position);
        }

        

        if (anim)
        {
            // A second hurt can arrive while the first is still playing. Removing both handlers
            // first leaves only one of them on the new entry. For example, if the bee is hurt
            // while rushing, inRush is true, so OnRush resumes the rush loop afterwards.
            anim.AnimationState.GetCurrent(0).Complete -= OnRush;
            anim.AnimationState.GetCurrent(0).Complete -= OnIdle;
            anim.AnimationState.SetAnimation(0, hurtAnim, false);

            if (inRush)
            {
                anim.AnimationState.GetCurrent(0).Complete += OnRush;
            }
            else
            {
                anim.AnimationState.GetCurrent(0).Complete += OnIdle;
            }
            anim.AnimationState.GetCurrent(0).TrackTime = 0.0f;
        }
    }

    public override void Idle()
    {
        if (anim)
        {
            inRush = false;
            anim.AnimationState.SetAnimation(0, idleAnim, true);
        }
    }

    public void Rush()
    {
        if (anim)
        {
            inRush = true;
            anim.AnimationState.SetAnimation(0, rushAnim, true);
        }
    }
    #endregion

    public override void Init()
    {
        base.Init();
        anim = GetComponentInChildren<SkeletonAnimation>();
    }

    public void Activate()
    {
        this.gameObject.SetActive(true);
    }

    void OnDestroy()
    {
        // The SoundManager instance is checked as well, because it may already be gone when the
        // scene is torn down.
        if (rigdBody && SoundManager.GetInstance()) {
            SoundManager.GetInstance().PlaySound(SE_loop_end, false, this.rigdBody.gameObject);
        }
    }
}
