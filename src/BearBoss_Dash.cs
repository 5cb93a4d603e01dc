/*
 * Moves the bear boss in a dash toward the position of the player's locked header, easing from
 * start to end over a time set by distance and dashSpeed. Dash picks the end point and builds the
 * Counter. OnUpdate advances the position each frame and goes to Idle early when a solid obstacle
 * is just ahead. At the end it chooses between attacking and dashing again.
 */
using IXSANIX;
using System;
using UnityEngine;

public class BearBoss_Dash : State<BearBoss_Dash>
{
    public Counter duration;
    public Vector3 from;
    public Vector3 to;
    public Vector2 direction;
    public bool interupt;
    private bool brake;
    private float inBounce;

    public BearBoss_Dash()
    {
        inBounce = 0.2f;
    }

    public override void OnEnter(BaseState prev)
    {
        Dash();
    }

    public void Dash()
    {
        manager.GetComponent<BearBoss>().ChageFace(BearState.DASH);
        interupt = false;
        brake = false;
        float speed = manager.GetComponent<BearBoss>().dashSpeed;
        float distance = manager.GetComponent<BearBoss>().dashMinDistance;
        from = manager.GetComponent<BearBoss>().rigidBody.transform.position;
        to = Player.GetInstance().GetLockedHeader<Header>().transform.position;
        to.z = from.z;
        Vector3 curDir = from - to;
        curDir.z = 0f;
        // A target that is too close is pushed out along the same line, e.g. 3 units away with
        // a minimum distance of 8 gives an end point 8 units past the start.
        if (curDir.magnitude < distance)
        {
            to = from - curDir.normalized * distance; // 最小距离

            curDir = from - to;
            curDir.z = 0f;
        }
        // curDir points from the end back to the start, so its negation is the heading used by the
        // obstacle cast.
        direction = -curDir.normalized;

        // For example, 12 units at a dashSpeed of 6 gives a 2 s dash.
        duration = new Counter(curDir.magnitude / speed);
        duration.Clamp();
    }

    public override void OnUpdate()
    {
        if (interupt)
        {
            return;
        }

        Rigidbody2D rig = manager.GetComponent<BearBoss>().rigidBody;

        CircleCollider2D circleCollider = rig.GetComponent<CircleCollider2D>();
        // Probes 0.5 units ahead with a circle 10% wider than the collider, on the Terrain,
        // Default and Wall layers only.
        RaycastHit2D hit = Physics2D.CircleCast((rig.position + circleCollider.offset), circleCollider.radius * 1.1f, direction, 0.5f, (1 << LayerMask.NameToLayer("Terrain") | 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Wall")));
        Debug.DrawLine(rig.position + circleCollider.offset, rig.position + circleCollider.offset + direction.normalized * circleCollider.radius);
        // inBounce is set to 0.2 only here and in the constructor, so after a wall stop the next
        // dash ignores obstacles for 0.2 s and can move off the wall.
        if (inBounce < 0f && hit && hit.collider && hit.collider.enabled && !hit.collider.isTrigger)
        {
            inBounce = 0.2f;
            manager.GoToState<BearBoss_Idle>();
            return;
        }
        duration.Tick(Time.deltaTime);
        // As Percent goes from 0 to 1, the factor goes from 1 to 0, moving the boss from start to
        // end with slow ends; at 0.5 it is halfway.
        rig.transform.position = Vector3.Lerp(to, from, (1 + Mathf.Cos(Mathf.PI * duration.Percent())) * 0.5f);
        inBounce -= Time.deltaTime;

        // StopDash is called once, when 0.5 s of the dash are left.
        if(!brake && duration.length - duration.duration < 0.5f)
        {
            brake = true;
            manager.GetComponent<BearBoss>().StopDash();
        }

        if (duration.IsExpired())
        {
            // If nothing is in attack range, dashProbability decides whether to dash again at the
            // player's new position or to attack anyway.
            if (manager.GetComponent<BearBoss>().attackRange.GetClosestTarget())
            {
                manager.GoToState<BearBoss_Attack>();
            }
            else if (UnityEngine.Random.Range(0f, 1f) <= manager.GetComponent<BearBoss>().dashProbability)
            {
                Dash();
            }
            else
            {
                manager.GoToState<BearBoss_Attack>();
            }  
        }
    }

    public override void OnExit(BaseState next)
    {
        
    }
}
