/*
 * Spine-animated frog. Its idle sound loop starts and stops with camera view, and the sound
 * position is updated each frame while visible. Threaten plays the angry animation, then loops
 * angryed. UnThreaten plays peace, then idle. Angry plays grow, then loops ready, and sets
 * hasAngry, which turns Threaten into a no-op and skips UnThreaten's animation change. Dead plays
 * the death animation and destroys the frog through the base class when it completes.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
/// <summary>
/// 蛤蟆
/// </summary>
public class Frog : Creature
{
    public string deadAnim = "explosion";
    public string angryAnim = "angry";
    public string angryedAnim = "angryed";
    public string idleAnim = "idle";
    public string peaceAnim = "peace";
    public string readyAnim = "ready";
    public string growAnim = "grow";
    Vector3 punchScale = new Vector3(.25f, 0, 0);

    public GameObject normalState;
    public GameObject dangerState;

    SkeletonAnimation anim;
    bool hasAngry = false;

    public string SE_start_lp = "Play_Frog_Idle_LP";
    public string SE_end_lp = "Play_Frog_Idle_End";
    private WaitForSeconds waitSeconds = new WaitForSeconds(0.2f);
    void Start()
    {
        anim = GetComponentInChildren<SkeletonAnimation>();
    }


    public override void OnEnterView()
    {
        base.OnEnterView();
        if (rigdBody)
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_start_lp, rigdBody.gameObject);
        }
    }

    public override void OnLeaveView()
    {
        base.OnLeaveView();
        if (rigdBody)
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_end_lp,false, rigdBody.gameObject);
        }
    }

    public void Angry()
    {
        if (anim)
        {
            anim.AnimationState.SetAnimation(0, growAnim, false);
            // Each completion handler is attached to the current track entry and detaches itself
            // when it runs, so each one fires once.
            anim.AnimationState.GetCurrent(0).Complete += OnGrow;
            hasAngry = true;
        }
    }

    public override void OnInView()
    {
        base.OnInView();
        if (rigdBody != null)
        {
            MonoSingleton<SoundManager>.GetInstance().UpdateRpc(rigdBody.gameObject);
        }
    }

    public override void Dead()
    {
        OnLeaveView();
        if (anim)
        {
            anim.AnimationState.SetAnimation(0, deadAnim, false);
            anim.AnimationState.GetCurrent(0).Complete += OnDead;
        }
    }

    void OnGrow(TrackEntry trackEntry)
    {
        anim.AnimationState.GetCurrent(0).Complete -= OnGrow;
        anim.AnimationState.SetAnimation(0, readyAnim, true);
    }

    void OnDead(TrackEntry trackEntry)
    {
        if (anim)
        {
            anim.AnimationState.GetCurrent(0).Complete -= OnDead;
            // base.Dead calls OnLeaveView again before destroying the object.
            base.Dead();
        }
    }

    void OnDestroy()
    {
        OnLeaveView();
        StopAllCoroutines();
    }

    public void Threaten()
    {
        if (anim && !hasAngry)
        {
            anim.AnimationState.SetAnimation(0, angryAnim, false);
            anim.AnimationState.GetCurrent(0).Complete += OnAngry;
        }
    }

    public void UnThreaten()
    {
        if (anim && !hasAngry)
        {
            // Removes any pending handlers from the current entry, so a late angry, grow or idle
            // completion cannot override the peace animation.
            anim.AnimationState.GetCurrent(0).Complete -= OnAngry;
            anim.AnimationState.GetCurrent(0).Complete -= OnIdle;
            anim.AnimationState.GetCurrent(0).Complete -= OnGrow;
            anim.AnimationState.SetAnimation(0, peaceAnim, false);
            anim.AnimationState.GetCurrent(0).Complete += OnIdle;
        }
        StopAllCoroutines();
    }

    void OnAngry(TrackEntry trackEntry)
    {
        anim.AnimationState.GetCurrent(0).Complete -= OnAngry;
        anim.AnimationState.SetAnimation(0, angryedAnim, true);
    }

    void OnIdle(TrackEntry trackEntry)
    {
        anim.AnimationState.GetCurrent(0).Complete -= OnIdle;
        Idle();
    }

    public override void Idle()
    {
        if (anim)
            anim.AnimationState.SetAnimation(0, idleAnim, true);
    }

    void Update()
    {
        UpdateView();
        // Forces the frog upright every frame, whatever rotation the parent or physics applies.
        transform.rotation = Quaternion.identity;
    }
}
