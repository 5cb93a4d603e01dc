/*
 * Destroys its own object on any damage, whatever the amount or source.
 */
using UnityEngine;

public class DesctructEntity : AcceptDamageEntity
{
    public override void Damage(Vector2 direction, float distance, GameObject from, int damge)
    {
        Destroy(this.gameObject);
    }
}
