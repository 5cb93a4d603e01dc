/*
 * Moves a projectile straight along its up axis, destroys it once it has covered maxDistance, and
 * ends it on terrain after a short grace time. Contact with a header hurts the player, and other
 * contacts go to DamageOnEnemy. Once disabled, a moving rigidbody still counts distance and turns
 * the sprite to follow its velocity.
 */
using UnityEngine;
using System.Collections;

public class BulletEntity :ProjectileEntity 
{
    public GameObject particle;

    public float speed = 1.0f;
    public float maxDistance = 5.0f;

    private Counter maxDistanceCounter;

    private Rigidbody2D body;
    private WaitForSeconds delaySeconds = new WaitForSeconds(0.1f);

	// Use this for initialization
	void Start () 
    {
        maxDistanceCounter  = new Counter(maxDistance);

        body = GetComponent<Rigidbody2D>();
	}
	
	// Update is called once per frame
	void Update () 
    {
	    if(!disabled)
        {
            Vector3 delta = transform.up * speed * Time.deltaTime;
            transform.position += delta;
            // detectTerrain is set by the shooter and counts down here; terrain is ignored until
            // it reaches zero.
            detectTerrain -= Time.deltaTime;
            // The counter measures distance, not time, because it is ticked with the distance
            // moved this frame.
            maxDistanceCounter.Tick(delta.magnitude);
        }
        else
        {
            if(body)
            {
                if(body.velocity.magnitude > 0.0f)
                {
                    // Uses the same angle rule as the archer's aim: subtracting 90 makes the up
                    // axis follow the velocity.
                    float degree = Mathf.Atan2(body.velocity.y,body.velocity.x) * 180f / Mathf.PI - 90;
                    
                    maxDistanceCounter.Tick(body.velocity.magnitude * Time.deltaTime);
                    transform.localEulerAngles = new Vector3(0,0,degree);
                }
            } 
        }

        if (maxDistanceCounter.IsExpired())
        {
            Destroy(gameObject);
        }
	}


    void Destruct()
    {
        // The disabled flag makes Destruct run only once, even when several terrain contacts
        // arrive.
        if (!disabled)
        {
            disabled = true;
            
            MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_projectileHitTerrain, gameObject);

            if (particle)
            {
                GameObject obj = Instantiate(particle, ProcedureSegment.GetSegmentRoot(transform));
                obj.transform.position = transform.position;
            }

            // The bullet is destroyed after a 0.1 s delay rather than at once.
            StartCoroutine(_Destruct());
        }
    }

    IEnumerator _Destruct()
    {
        yield return delaySeconds;
        Destroy(gameObject);
    }
    void OnTriggerStay2D(Collider2D collider)
    {
        // Stay catches terrain that the bullet was already overlapping when the grace time ran
        // out, which Enter would miss.
        if(detectTerrain <= 0)
        {
            if(    collider.isTrigger == false
                && (collider.gameObject.layer == LayerMask.NameToLayer("Terrain") || collider.gameObject.layer == LayerMask.NameToLayer("Default")))
            {
                Destruct();
            }
        }
    }

    public override void FireHitEvent(GameObject hit)
    {
           
        Singleton<AchievementManager>.GetInstance().TriggerEvent(AchievementEvent.BlockProjectileAndHitEnmey,gameObject); 
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if(collider.GetComponent<Header>())
        {
            if(damage > 0)
            {
                MonoSingleton<Player>.GetInstance().Hurt(damage, collider.GetComponent<Header>(),collider.transform.position - transform.position, gameObject);
            }

            // If CheckGiant returns false the bullet is destroyed on the header; otherwise it
            // keeps flying.
            if(!CheckGiant(collider))
            {
                Destroy(gameObject);
            }
            return;
        }

        if(detectTerrain <= 0)
        {
            if(    collider.isTrigger == false
                && (collider.gameObject.layer == LayerMask.NameToLayer("Terrain") || collider.gameObject.layer == LayerMask.NameToLayer("Default")))
            {
                Destruct();
                return;
            }
        }

        // Reached only when the collider is not a header and no terrain hit has ended the bullet.
        DamageOnEnemy(collider);
    }
}
