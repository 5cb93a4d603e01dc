/*
 * Moves a projectile in a straight line toward where its target was, spins it, and makes it
 * explode after travelling maxDistance, on touching a Header, or on touching Terrain or Default
 * geometry once its terrain grace time has run out. An explosion turns on the area damage, hides
 * the body and destroys the object one second later.
 */
using UnityEngine;
using System.Collections;

public class BulletExplodeEntity : ProjectileEntity
{
    public float speed = 1.0f;
    public float maxDistance = 5.0f;
    public float spinSpeed = 1.0f;
    public RangeDamage rangeDamage;
    public GameObject body;

    private Counter maxDistanceCounter;
    private Vector3 direction = new Vector3();

    // Use this for initialization
    void Start()
    {
        // The counter is ticked by distance travelled, not by time, so the bullet bursts after
        // maxDistance world units of flight.
        this.maxDistanceCounter = new Counter(this.maxDistance);
        // The area damage takes its amount from this projectile, so the damage must be set before
        // Start runs.
        this.rangeDamage.damage = this.damage;
    }

    public override void SetTarget(GameObject target)
    {
        base.SetTarget(target);

        // The direction is taken once, at aim time, so the bullet does not home; z is dropped to
        // keep flight in the 2D plane, and a target at the same XY gives a zero vector and a
        // bullet that does not move.
        this.direction = target.transform.position - this.transform.position;
        this.direction.z = 0.0f;
        this.direction = this.direction.normalized;
    }

    void Update()
    {
        if (!this.disabled)
        {
            var move = this.direction * this.speed * Time.deltaTime;
            this.transform.position += move;

            // detectTerrain is a grace timer; terrain contacts are ignored until it reaches zero,
            // so a bullet fired from inside geometry does not burst at once.
            this.detectTerrain -= Time.deltaTime;

            this.maxDistanceCounter.Tick(move.magnitude);

            if (this.maxDistanceCounter.IsExpired())
            {
                this.Explode();
                return;
            }
        }

        // Spinning continues after the bullet is disabled, so the visual keeps turning while the
        // explosion plays.
        this.transform.localEulerAngles += new Vector3(0, 0, this.spinSpeed * Time.deltaTime);
    }

    public override void OnDisabled()
    {
        base.OnDisabled();
        this.Explode();
    }

    private void Explode()
    {
        // The active body acts as the "not yet exploded" flag, so later calls from distance,
        // contact or disabling do nothing.
        if (this.body.gameObject.activeInHierarchy)
        {
            this.rangeDamage.Activate();
            this.body.gameObject.SetActive(false);
            StartCoroutine(this._Explode());
        }
    }

    private IEnumerator _Explode()

    {
        yield return new WaitForSeconds(1f);
        Destroy(this.gameObject);
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.GetComponent<Header>())
        {
            this.Explode();
        }
        else if (this.detectTerrain <= 0.0f)
        {
            if (collider.gameObject.layer == LayerMask.NameToLayer("Terrain")
                || collider.gameObject.layer == LayerMask.NameToLayer("Default"))
            {
                this.Explode();
            }
        }
    }
}
