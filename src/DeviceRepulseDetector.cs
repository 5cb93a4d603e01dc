/*
 * Watches for solid (non-trigger) colliders belonging to a Header, whether they arrive as trigger
 * contacts or as collisions. It forwards them to the parent DeviceRepulseEntity, but only while
 * the player is in the hit-dead state.
 */
using UnityEngine;

public class DeviceRepulseDetector : MonoBehaviour
{

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (!collider.isTrigger)
        {
            if (collider.GetComponentInParent<Header>())
            {
                this.Check(collider.gameObject);
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (!collision.collider.isTrigger)
        {
            if (collision.collider.GetComponentInParent<Header>())
            {
                this.Check(collision.gameObject);
            }
        }
    }

    void Check(GameObject other)
    {
        if (MonoSingleton<Player>.GetInstance().IsInHitDead() && this.GetComponentInParent<DeviceRepulseEntity>())
        {
            // The direction points from the other object toward this detector. It is sent with a
            // fixed distance of 5 and damage of 1, which the parent entity replaces.
            var velocity = (Vector2)this.transform.position - (Vector2)other.transform.position;
            this.GetComponentInParent<DeviceRepulseEntity>().Damage(velocity, 5.0f, other, 1);
        }
    }
}
