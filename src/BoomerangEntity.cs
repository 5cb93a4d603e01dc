/*
 * Flies a projectile out toward the player's locked header and back to its launch point, along a
 * curve with a sideways swing. SetTarget fixes the distance, the duration and a random swing side.
 * Start records the launch point. Update moves the projectile each frame from the counter's
 * progress and destroys it when the flight ends.
 */
using UnityEngine;

public class BoomerangEntity : ProjectileEntity
{
    public float forwardMaxDistance = 2.0f;
    public float forwardMinDistance = 1.0f;
    public float crosswardDistance = 0.2f;
    public float speed = 1.0f;
    public float spinSpeed = 1.0f;

    Counter duration;
    Vector3 originalPosition;
    Vector3 direction;
    Vector3 crossDirection;
    float forwardDistance;
    float spinDirection = 1.0f;
    bool hitted = false;

    public override void SetTarget(GameObject target)
    {
        // The target passed in is ignored; the boomerang always aims at the player's locked
        // header.
        target = MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().gameObject;
        
        base.SetTarget(target);
        GameLayerSet.SetLayer(gameObject,GameLayer.GameDeskEntity);

        direction = target.transform.position - transform.position;
        direction.z = 0.0f;
        // The straight-line distance is clamped between the minimum and maximum. Example: a header
        // 3 units away with a maximum of 2 gives 2, and at speed 1 the flight lasts 2 * 2 / 1 = 4
        // s.
        forwardDistance = Mathf.Min( Mathf.Max(forwardMinDistance, direction.magnitude), forwardMaxDistance);

        duration = new Counter(forwardDistance * 2.0f / speed);
        duration.Clamp();

        direction = direction.normalized;
        Vector3 clockWise = UnityEngine.Random.Range(0, 1.0f) < 0.5f ? Vector3.forward : Vector3.back;
        spinDirection = clockWise.z * -1;
        // Crossing the random spin axis with the forward direction gives a sideways direction in
        // the plane, so each throw swings to a random side.
        crossDirection = Vector3.Cross(clockWise, direction);
        crossDirection.z = 0.0f;
    }

	// Use this for initialization
	void Start ()
    {
        // Start runs before the first Update, so the launch point is the position set at spawn.
        originalPosition = transform.position;

        if(GetComponentInChildren<TrailRenderer>())
        {
            GetComponentInChildren<TrailRenderer>().Clear();
        }
    }

    public override void OnDisabled()
    {
        base.OnDisabled();

        if(GetComponentInChildren<TrailRenderer>())
		{
            GetComponentInChildren<TrailRenderer>().Clear();
        }
    }

    public override void FireHitEvent(GameObject hit)
    {
        if(hit.GetComponentInParent<Car>())
        {
            Singleton<AchievementManager>.GetInstance().TriggerEvent(AchievementEvent.BlockBoomerangAndHitSkateMonkey, gameObject);
        }
        else
        {
            Singleton<AchievementManager>.GetInstance().TriggerEvent(AchievementEvent.BlockBoomerangAndHitEnmey, gameObject);
        }
    }

    public float GetTime()
    {
        if (duration != null)
            return duration.length;
        // Stays zero until SetTarget has created the counter.
        return 0;
    }
	
	// Update is called once per frame
	void Update ()
    {
	    if (duration != null && !disabled)
        {
            duration.Tick(Time.deltaTime);
            // The forward term peaks at progress 0.5 and returns to zero at 1, which brings the
            // boomerang back to its start. The sideways term swings one way in the first half and
            // the other way in the second.
            transform.position = originalPosition + forwardDistance * direction * Mathf.Sin(duration.Percent() * Mathf.PI) + crossDirection * crosswardDistance * Mathf.Sin(duration.Percent() * Mathf.PI * 2);
            if (duration.IsExpired())
            {
                Destroy(gameObject);
            }
        }
	}

    void OnTriggerEnter2D(Collider2D collider)
    {
        // hitted limits player damage to one header hit per throw; the enemy damage below is
        // checked on every contact.
        if( !hitted && collider.GetComponent<Header>() && damage > 0)
        {
            MonoSingleton<Player>.GetInstance().Hurt(damage, collider.GetComponent<Header>(),collider.transform.position - transform.position, gameObject);
            hitted = true;
            CheckGiant(collider);
        }

        DamageOnEnemy(collider);
    }
}
