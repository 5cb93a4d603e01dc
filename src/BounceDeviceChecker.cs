/*
 * Lets the player, while in a mini-game and on a skate, knock over scenery on contact. Check
 * handles each touched collider on the Terrain layer and each solid collider on the Default layer.
 * It frees doors, breaks spin doors, and moves enemies and windmills to the OnlyTerrain layer. It
 * also damages repulse devices and flings freed door bodies toward the player.
 */
using UnityEngine;

public class BounceDeviceChecker : MonoBehaviour
{
    private Vector2 dir = Vector2.zero;

    void Check(Collider2D collider)
    {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Terrain") ||
           (collider.gameObject.layer == LayerMask.NameToLayer("Default") && collider.isTrigger == false))
        {
            Rigidbody2D rigidbody = null;

            // Door colliders become triggers and the door's rotation is freed; removing the Door
            // component keeps this branch from running again on later contacts.
            if (collider.GetComponentInParent<Door>())
            {
                Door door = collider.GetComponentInParent<Door>();
                rigidbody = door.GetComponentInChildren<Rigidbody2D>();
                Collider2D[] childColliders = door.GetComponentsInChildren<Collider2D>();
                if(childColliders != null)
                {
                    for(int i = 0; i < childColliders.Length; i++)
                    {
                        childColliders[i].isTrigger = true;
                    }
                }
                rigidbody.freezeRotation = false;
                Destroy(collider.GetComponentInParent<Door>());
            }

            SpinDoor spinDoor = collider.GetComponentInParent<SpinDoor>();

            if(spinDoor)
            {
                spinDoor.Break();
                Destroy(collider.GetComponentInParent<SpinDoor>());
            }

            EnemyEntity enemy = collider.GetComponentInChildren<EnemyEntity>();
            if(enemy)
            {
                enemy.gameObject.layer = LayerMask.NameToLayer("OnlyTerrain");
            }

            Windmill windmill = collider.GetComponentInParent<Windmill>();
            if(windmill)
            {
                windmill.gameObject.layer = LayerMask.NameToLayer("OnlyTerrain");
                Destroy(collider.GetComponentInParent<Windmill>());
            }

            // Repulse devices are damaged along the line from the block to the player. Moving the
            // collider to OnlyTerrain makes the layer test above fail for it on later contacts.
            if(collider.GetComponentInParent<DeviceRepulseEntity>())
            {
                rigidbody = collider.GetComponentInParent<DeviceRepulseEntity>().GetComponentInChildren<Rigidbody2D>();
                Vector2 playerPos = MonoSingleton<Player>.GetInstance().GetLockedHeader<Rigidbody2D>().position;
                var playerPosV2 = new Vector2(playerPos.x, playerPos.y);
                var rigidBodyPosV2 = new Vector2(rigidbody.position.x, rigidbody.position.y);
                Vector2 block2Player = playerPosV2 - rigidBodyPosV2;
                
                collider.GetComponentInParent<DeviceRepulseEntity>().Damage(block2Player, 2.5f, gameObject, 1);

                collider.gameObject.layer = LayerMask.NameToLayer("OnlyTerrain");
                // Kept only for the debug ray drawn in Update.
                dir = -block2Player;
            }
            else if (rigidbody)
            {
                // Only the door branch sets rigidbody, so this push applies to freed doors.
                // Example: a block at (0, 0) and the player at (3, 4) give an impulse of (6, 8).
                rigidbody.bodyType = RigidbodyType2D.Dynamic;
                rigidbody.gravityScale = 0;
                Vector2 playerPos = MonoSingleton<Player>.GetInstance().GetLockedHeader<Rigidbody2D>().position;
                Vector2 block2Player = new Vector2(playerPos.x, playerPos.y) - rigidbody.position;
                rigidbody.AddForce(block2Player * 2, ForceMode2D.Impulse);
                
            }
        }

    }

    void Update()
    {
        Vector2 playerPos = MonoSingleton<Player>.GetInstance().GetLockedHeader<Rigidbody2D>().position;

        // Debug.DrawRay shows only in the editor's Scene view; the ray starts at the player and
        // follows the last repulse direction.
        Debug.DrawRay(playerPos, dir * 100);
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        // Nothing happens outside a mini-game or when the player is not on a skate.
        if (MonoSingleton<MiniGameManager>.GetInstance() == null)
            return;

        if (!MonoSingleton<Player>.GetInstance().IsInSkate())
            return;

        Check(collider);
    }

    /// <summary>
    /// Stay also runs Check, so contacts that began before the player got on the skate are still
    /// handled.
    /// </summary>
    void OnTriggerStay2D(Collider2D collider)
    {
        if (MonoSingleton<MiniGameManager>.GetInstance() == null)
            return;

        if (!MonoSingleton<Player>.GetInstance().IsInSkate())
            return;

        Check(collider);
    }
}
