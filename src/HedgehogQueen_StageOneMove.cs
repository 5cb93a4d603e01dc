/*
 * Moves the queen like a rolling ball in physics steps. Entry aims her at the player's header
 * centre with a random angular jitter, and each fixed step casts a circle ahead to find solid
 * hits. A hit reflects the direction with fresh jitter, and if the hit object has a DamageDevice
 * the queen is stunned and the step stops. Flip, Block and ChangeSpeed let other code reverse her,
 * steer her away from the header, or set a new speed that is eased in.
 */
using UnityEngine;

public class HedgehogQueen_StageOneMove : State<HedgehogQueen_StageOneMove>
{
    float speed;
    Counter distanceCounter;
    Vector2 direction = Vector3.zero;
    /// <summary>
    /// Bounce cooldown in seconds: a bounce needs it below zero. It is 0.2 when the state object is
    /// created, so no bounce can happen before that much time has passed.
    /// </summary>
    float inBounce = 0.2f;
    float targetSpeed;

    public void Flip()
    {
        direction *= -1f;
    }

    /// <summary>
    /// Mirrors the direction across the surface normal, then turns it by a random angle within plus
    /// or minus randomDegreeOnBounce. For example, (1,0) against normal (-1,0) becomes (-1,0), and
    /// 10 degrees of jitter then gives about (-0.98,-0.17).
    /// </summary>
    public void Bounce(Vector2 normal)
    {
        direction = Vector2.Reflect(direction, normal);
        float degree = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        degree += Random.Range(-manager.GetComponent<HedgehogQueen>().randomDegreeOnBounce, manager.GetComponent<HedgehogQueen>().randomDegreeOnBounce);

        direction = new Vector2(Mathf.Cos(degree * Mathf.Deg2Rad), Mathf.Sin(degree * Mathf.Deg2Rad));
        direction = direction.normalized;
    }

    /// <summary>
    /// Adds a unit vector pointing away from the locked header, scaled by 1 - min(1, distance/10),
    /// then renormalizes. At distance 4 it adds 0.6 of that vector, and at 10 or more it adds
    /// nothing.
    /// </summary>
    public void Block()
    {
        Rigidbody2D body = manager.GetComponent<HedgehogQueen>().body;
        Vector2 headerPos = MonoSingleton<Player>.GetInstance().GetLockedHeader<Rigidbody2D>().position;
        Vector2 delta = body.position - headerPos;

        direction = direction + delta.normalized * (1f - Mathf.Min(1f, delta.magnitude / 10f)); 
        direction = direction.normalized;
    }

    public override void OnEnter (BaseState prev)
    {
        speed = manager.GetComponent<HedgehogQueen>().moveSpeed;
        targetSpeed = speed;
        manager.GetComponent<HedgehogQueen>().body.bodyType = RigidbodyType2D.Dynamic;
        direction = MonoSingleton<Player>.GetInstance().GetHeaderCenterPosition() - manager.GetComponent<HedgehogQueen>().body.position;
        direction = direction.normalized;

        float degree = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        degree += Random.Range(-manager.GetComponent<HedgehogQueen>().randomDegreeOnBounce, manager.GetComponent<HedgehogQueen>().randomDegreeOnBounce);
        
        // Cos and sin already give a unit vector, so no normalize is needed here, unlike in
        // Bounce.
        direction = new Vector2(Mathf.Cos(degree * Mathf.Deg2Rad), Mathf.Sin(degree * Mathf.Deg2Rad));
        manager.GetComponent<Hedgehog>().Roll();
    }

    public override void OnFixedUpdate ()
    {
        // The stun state restores frontDegree to defaultAcceptDegree.
        manager.GetComponent<HedgehogQueen>().acceptDamageEntity.frontDegree = 0;
        Rigidbody2D body = manager.GetComponent<HedgehogQueen>().body;
        CircleCollider2D collider = body.GetComponent<CircleCollider2D>();

        if (manager.GetComponent<HedgehogQueen>().hpBar)
        {
            manager.GetComponent<HedgehogQueen>().hpBar.SetHitable(false);
        }

        // The cast radius is 1.45 times the collider radius and its distance is 1.45 times one
        // step at targetSpeed, so walls on the Terrain, Default and Wall layers are found slightly
        // before contact.
        RaycastHit2D[] raycastHits = Physics2D.CircleCastAll(body.position + collider.offset, collider.radius * 1.45f, direction, (Time.fixedDeltaTime * targetSpeed) *  1.45f, (1 << LayerMask.NameToLayer("Terrain") | 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Wall")));
        if (raycastHits != null)
        {
            for (int i = 0; i < raycastHits.Length; i++)
            {
                RaycastHit2D raycastHit2D = raycastHits[i];

                // Only enabled, non-trigger colliders count, and only once the cooldown has run
                // out. Resetting it to 0.2 allows at most one bounce per cast.
                if (inBounce < 0f && raycastHit2D && raycastHit2D.collider && raycastHit2D.collider.enabled && !raycastHit2D.collider.isTrigger)
                {
                    inBounce = 0.2f;
                    Bounce(raycastHit2D.normal);

                    if (raycastHit2D.collider.GetComponent<DamageDevice>())
                    {
                        manager.GetComponent<HedgehogQueen>().Stun();
                        manager.GetComponent<HedgehogQueen>().acceptDamageEntity.ApplyParticle((raycastHit2D.collider.transform.position - body.transform.position).normalized);
                        // The return skips the move and the speed easing for this step.
                        return;
                    }
                }
            }
        }
        
        // Runs once per physics step, so each move is one fixed step of travel.
        body.MovePosition(body.position + direction * Time.fixedDeltaTime * speed);
        manager.GetComponent<HedgehogQueen>().shadowState.transform.position = new Vector3(body.position.x, body.position.y, 0);

        // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed step, so the cooldown
        // counts physics time.
        inBounce -= Time.deltaTime;
        // Eases 5% of the gap toward targetSpeed each step, so ChangeSpeed takes effect gradually.
        speed += (targetSpeed - speed) * 0.05f;
    }

    /// <summary>
    /// Only the target changes, and speed eases toward it. For example, going from 4 to 8, the
    /// first step gives 4.2. Taking the absolute value means a negative request cannot reverse
    /// direction; Flip does that.
    /// </summary>
    public void ChangeSpeed(float newSpeed)
    {
        targetSpeed = newSpeed;
        targetSpeed = Mathf.Abs(targetSpeed);
    }

    public override void OnExit (BaseState next)
    {
    }
}
