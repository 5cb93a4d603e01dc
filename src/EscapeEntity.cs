/*
 * Moves an entity away from the closest target its sensor reports, one physics step at a time,
 * with the waypoint path allowed to change each step's direction. When a target first appears it
 * plays a sound and runs OnEscape. When the target is lost it runs OnIdle and keeps moving the
 * last way for continueEscapeTime seconds. Repeated sharp turns count as being stuck and reverse
 * the flee direction for 5 seconds. Start must run before FixedUpdate, because it creates the
 * counters and looks up the rigidbody.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EscapeEntity : AIEntity
{
    public List<EventDelegate> OnEscape = new List<EventDelegate>();
    public List<EventDelegate> OnIdle = new List<EventDelegate>();
    public GameObject entity;
    public Range sensor;
    public CPC_WayPoint path;
    public float speed = 2;
    public float continueEscapeTime = 1;
    public GameObject tail;
    Vector2 direction = Vector2.zero;
    bool hasTarget;
    Vector2 targetDirection;
    Counter continueCounter;
    Rigidbody2D body;
    Counter stickCounter;
    Counter revertContinueCounter;
    Vector2 lastDelta;
    bool isRevert;

    void Start()
    {
        continueCounter = new Counter(continueEscapeTime);
        continueCounter.Clamp();
        // Setting duration to the full length makes this counter start at its end, so there is no
        // coasting before a target has been lost once.
        continueCounter.duration = continueCounter.length;

        stickCounter = new Counter(1.5f);
        stickCounter.Clamp();

        revertContinueCounter = new Counter(5);
        revertContinueCounter.Clamp();

        body = entity.GetComponent<Rigidbody2D>();
        lastDelta = Vector2.zero;
    }

    private void Move()
    {
        direction = targetDirection.normalized;
        Vector2 start = (Vector2)body.transform.localPosition;
        Vector2 end = start + direction * Time.deltaTime * speed;
        Vector2 nearestPoint = Vector2.zero;
        // The path receives the planned step and may rewrite direction through ref before the
        // actual move is computed from it.
        path.IsIntersected(start, end, ref direction, ref nearestPoint);

        Vector2 delta = direction * Time.deltaTime * speed;
        body.MovePosition(body.position + delta);

        if (tail)
        {
            // Turns the tail to point opposite the movement, closing 4% of the gap each step.
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            Quaternion target = Quaternion.AngleAxis(angle + 180, Vector3.forward);
            tail.transform.rotation = Quaternion.Lerp(tail.transform.rotation, target, 0.04f);
        }

        // A turn of 60 degrees or more between steps counts as being stuck; after 1.5 s of such
        // turns it reverses. On the first step lastDelta is zero, so the dot product is 0 and the
        // angle is 90, which counts as a turn.
        float turnAngle = Mathf.Acos(Vector2.Dot(delta.normalized, lastDelta.normalized)) * Mathf.Rad2Deg;
        if (turnAngle >= 60)
        {
            stickCounter.Tick(Time.deltaTime);
        }

        if (!isRevert && stickCounter.IsExpired())
        {
            isRevert = true;
            stickCounter.Reset();
        }

        lastDelta = delta;
    }

    void FixedUpdate()
    {
        if (sensor && !disabled)
        {
            Collider2D target = sensor.GetClosestTarget();
            if (target != null)
            {
                // Points from the target to the entity, which is the flee direction.
                targetDirection = entity.transform.position - target.transform.position;

                if (isRevert)
                {
                    targetDirection *= -1;
                }

                if (!hasTarget)
                {
                    hasTarget = true;
                    MonoSingleton<SoundManager>.GetInstance().PlaySound("Play_Rat_Rnd", body.gameObject);
                    EventDelegate.Execute(OnEscape);
                }
                Move();
            }
            else if (hasTarget && target == null)
            {
                hasTarget = false;
                continueCounter.Reset();
                EventDelegate.Execute(OnIdle);
            }

            // Coasting reuses the last targetDirection while the counter runs. When the counter
            // expires, direction is zeroed.
            if (!hasTarget && !continueCounter.IsExpired())
            {
                continueCounter.Tick(Time.deltaTime);
                Move();
                if (continueCounter.IsExpired())
                {
                    direction = Vector2.zero;
                }
            }
        }

        // A reversal lasts 5 seconds. Afterwards both the reversal and stuck timers restart, so
        // another 1.5 seconds of sharp turns is needed to reverse again.
        if (isRevert)
        {
            revertContinueCounter.Tick(Time.deltaTime);
            if (revertContinueCounter.IsExpired())
            {
                isRevert = false;
                revertContinueCounter.Reset();
                stickCounter.Reset();
            }
        }
    }
}
