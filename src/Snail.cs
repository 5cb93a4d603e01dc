/*
 * Drives a snail creature's Spine animations and shell behaviour. When the snail is not already
 * curled, Hide retracts it, disables its waypoint movement and enemy entity, and starts the hide
 * timer. Update restores walking when the timer expires. A Hit during the hide instead strips the
 * walking parts, fires the rocket entity and starts rolling. entity.isCircl marks the curled state
 * and gates Hide.
 */
using IXSANIX;
using Spine;
using Spine.Unity;
using UnityEngine;

public class Snail : Creature
{
    public string idleAnim = "work";
    public string hurtAnim = "stretch";
    public string retractAnim = "retract";
    public string retractedAnim = "retracted";
    public string rollAnim = "roll";
    private SkeletonAnimation anim;
    private Counter hideDuration;
    public float shrinkTime = 4f;
    private bool inHide;
    private RocketEntity entity;

    public bool randomRevert = true;

    public override void Idle()
    {
        
    }

    public void Move()
    {
        Walk();   
    }

    public void Roll()
    {
        if(anim)
        {
            // OnWalk and OnRetract are detached from the current entry before the looping roll
            // replaces it, so neither runs from that entry.
            anim.AnimationState.GetCurrent(0).Complete -= OnWalk;
            anim.AnimationState.GetCurrent(0).Complete -= OnRetract;
            anim.AnimationState.SetAnimation(0, rollAnim, true);
        }
    }

    public void Destruct()
    {
        // Only runs when a child EnemyEntity exists; the object is destroyed either way.
        if(GetComponentInChildren<EnemyEntity>())
        {
            GetComponentInChildren<EnemyEntity>().realHitPoint = 0;
        }
        Destroy(gameObject);
    }

    public void OnRetract(TrackEntry trackEntry)
    {
        // Each callback removes itself first, so it runs once per attachment.
        anim.AnimationState.GetCurrent(0).Complete -= OnRetract;
        Retract();
    }

    public void OnWalk(TrackEntry trackEntry)
    {
        anim.AnimationState.GetCurrent(0).Complete -= OnWalk;
        Walk();
    }

    public void Retract()
    {
        if(anim)
        {
            // The handler goes on the retract entry, so the retracted loop starts when it ends.
            anim.AnimationState.SetAnimation(0, retractAnim, false);
            anim.AnimationState.GetCurrent(0).Complete += OnRetracted;
        }
    }

    public void Walk()
    {
        if(anim)
        {
            anim.AnimationState.SetAnimation(0, idleAnim, true);
        }
    }

    public void OnRetracted(TrackEntry trackEntry)
    {
        if(anim)
        {
            anim.AnimationState.GetCurrent(0).Complete -= OnRetracted;
            anim.AnimationState.SetAnimation(0, retractedAnim, true);
        }
    }

    public override void Hurt()
    {
        base.Hurt();
        Retract();
    }

    public override void Init()
    {
        base.Init();
        anim = GetComponentInChildren<SkeletonAnimation>();
        entity = GetComponentInChildren<RocketEntity>();
        hideDuration = new Counter(shrinkTime);
        CPC_WayPoint wayPoint = GetComponentInChildren<CPC_WayPoint>();
        if (wayPoint && randomRevert)
        {
            // With randomRevert set, each snail has an even chance of running its waypoint path
            // reversed.
            wayPoint.revert = Random.Range(0f, 1f) < 0.5f;
        }
    }

    public void Hit()
    {
        // Only a snail curled by Hide and still within its hide time reacts. Clearing inHide below
        // keeps Update from restoring the walk, and isCircl stays true, so Hide cannot curl it
        // again.
        if(entity.isCircl && inHide && hideDuration.duration > 0f)
        {
            if(GetComponentInChildren<WayPointEntity>())
            {
                Destroy(GetComponentInChildren<WayPointEntity>());
            }
            if(GetComponentInChildren<Shadow>())
            {
                Destroy(GetComponentInChildren<Shadow>().gameObject);
            }
            if (GetComponentInChildren<AcceptDamageInDirection>() && GetComponentInChildren<AcceptDamageInDirection>().stunPartilce)
            {
                Destroy(GetComponentInChildren<AcceptDamageInDirection>().stunPartilce);
                Destroy(GetComponentInChildren<AcceptDamageInDirection>());
            }
            // Passing true also finds an EnemyEntity on an inactive object, turning it back on
            // after Hide disabled it.
            if (GetComponentInChildren<EnemyEntity>(true))
            {
                GetComponentInChildren<EnemyEntity>(true).enabled = true;
            }
            inHide = false;
            entity.Fire();
            Roll();
        }
    }

    public override void Hide()
    {
        if (!entity.isCircl)
        {
            // Hurt runs base Hurt and then Retract, which chains into the looping retracted
            // animation.
            Hurt();
            GetComponentInChildren<WayPointEntity>().Disable();
            GetComponentInChildren<EnemyEntity>().enabled = false;
            hideDuration.Reset();
            inHide = true;
            entity.isCircl = true;
        }
    }
 
    void Update()
    {
        if (inHide)
        {
            hideDuration.Tick(Time.deltaTime);
            if (hideDuration.IsExpired())
            {
                // Expiry undoes Hide: walking resumes, the waypoint and enemy entity come back,
                // and clearing isCircl lets Hide act again.
                hideDuration.Reset();
                inHide = false;
                Walk();
                GetComponentInChildren<WayPointEntity>().Enable();
                GetComponentInChildren<EnemyEntity>().enabled = true;
                if (entity.isCircl)
                {
                    entity.isCircl = false;
                }
            }
        }
    }
}
