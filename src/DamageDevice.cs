/*
 * Applies damage to whatever it collides with, or to whatever Hit is called with. It sends a push
 * direction and a distance to each enabled AcceptDamageEntity of the victim.
 */
using UnityEngine;

public class DamageDevice : MonoBehaviour {

    public int damage = 1;
    public bool bounceWithReverseVecocity = true; 
    public float force = 1.0f;
    private float minDistance = 1.5f;

    void OnCollisionEnter2D(Collision2D collision)
    {
        this.Hit(collision.gameObject);
    }

    public void Hit(GameObject victim)
    {
        if (!this.enabled)
        {
            return;
        }

        var body = victim.GetComponent<Rigidbody2D>();
        if (!body)
        {
            return;
        }
        // When the victim belongs to a Creature, every AcceptDamageEntity under the creature is
        // hit; otherwise only those under the victim's rigidbody are.
        var creature = body.GetComponentInParent<Creature>();
        AcceptDamageEntity[] acceptDamageEntities;
        if(creature)
        {
            acceptDamageEntities = creature.GetComponentsInChildren<AcceptDamageEntity>();          
        }
        else
        {
            acceptDamageEntities = body.GetComponentsInChildren<AcceptDamageEntity>();
        }
		if (acceptDamageEntities != null) {
			var offset = this.transform.position - body.transform.position;

			Vector2 velocity;
			// With bouncing on, a moving victim keeps its own velocity as the direction. Otherwise
			// the direction runs from the victim toward this device.
			if (this.bounceWithReverseVecocity && body.velocity.magnitude > 0f) {
				velocity = body.velocity;
			} else {
				velocity = new Vector2 (offset.x, offset.y);
			}

            foreach(var acceptEntity in acceptDamageEntities)
            {
                if (acceptEntity.enabled)
                {
				    // The distance is never below 1.5; for example force 1 at an offset of 0.5
				    // gives max(1.5, 0.5) = 1.5.
				    acceptEntity.Damage (velocity, Mathf.Max(this.minDistance, this.force * offset.magnitude), this.gameObject, this.damage);
                }
            }
	   }
    }
}
