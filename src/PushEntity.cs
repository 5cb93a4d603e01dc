/*
 * A zero-gravity body that spins when hit and settles after time seconds. Damage makes it dynamic
 * with an angular velocity, Update returns it to kinematic once the counter expires, and
 * FixedUpdate damps the spin in between.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class PushEntity : AcceptDamageEntity
{
    public float time = 1;
    public float force = 1;
    private Rigidbody2D body;
    private Counter duration;
    public override void Copy(CopyableBase copy)
    {
        base.Copy(copy);
        if(copy)
        {
            PushEntity _copyEntity = copy.GetComponent<PushEntity>();
            if(_copyEntity)
            {
                force = _copyEntity.force;
                time = _copyEntity.time;
            }
        }
    }
    void OnTriggerEnter2D(Collider2D collider)
    {
        if(duration.IsExpired() && collider.GetComponent<Header>() != null)
        {
            if(body)
            {
                body.angularVelocity = 0;
            }
            // Pushes with the reverse of the player's unlocked header velocity, using its speed as
            // the distance.
            Damage(MonoSingleton<Player>.GetInstance().GetUnLockedHeader<Rigidbody2D>().velocity * -1, MonoSingleton<Player>.GetInstance().GetUnLockedHeader<Rigidbody2D>().velocity.magnitude, MonoSingleton<Player>.GetInstance().GetUnLockedHeader<Rigidbody2D>().gameObject, 1);
        }
    }
    void Update()
    {
        if(!duration.IsExpired())
        {
            duration.Tick(Time.deltaTime);
            if(duration.IsExpired() && body)
            {
                body.bodyType = RigidbodyType2D.Kinematic;
                body.velocity = Vector2.zero;
                body.angularVelocity = 0;
            }
        }
    }
    void FixedUpdate()
    {
        if(body)
        {
            // Keeps 98% of the spin each physics step, so it fades before the counter stops it.
            body.angularVelocity *= 0.98f;
        }
    }

    public override void Damage(Vector2 direction, float distance, GameObject from, int damge)
    {
        base.Damage(direction, distance, from, damge);
        if(body)
        {
            body.bodyType = RigidbodyType2D.Dynamic;

            Vector3 _direction = from.transform.position - transform.position;
            _direction.z = 0;
            // The attacker's angle in degrees, scaled by force and 2; e.g. an attacker straight
            // above with force 1 gives 90 * 2 = 180 degrees per second.
            body.angularVelocity = Mathf.Atan2(_direction.y, _direction.x) * Mathf.Rad2Deg * force * 2;
        }
        // Restarting the counter also blocks new trigger pushes until it expires.
        duration.Reset();
    }

	void Start () 
    {
        body = GetComponent<Rigidbody2D>();
        body.gravityScale = 0;
        body.bodyType = RigidbodyType2D.Kinematic;
        duration = new Counter(time);
	}
}
