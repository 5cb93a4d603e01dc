/*
 * Destroys objects entering its trigger when their name contains the name of eliminateObj, then
 * fires OnEliminate.
 */
using UnityEngine;
using System.Collections.Generic;

public class Eliminator : MonoBehaviour
{
    public List<EventDelegate> OnEliminate = new List<EventDelegate>();
    public GameObject eliminateObj;

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Resolves the whole object to remove: the owning projectile first, then the owning
        // creature, else the touched collider's object itself.
        var go = collision.GetComponentInParent<ProjectileEntity>() != null ? collision.GetComponentInParent<ProjectileEntity>().gameObject :
            collision.GetComponentInParent<Creature>() != null ? collision.GetComponentInParent<Creature>().gameObject : collision.gameObject;

        // Matching by substring means instantiated copies, whose names extend the prefab name, are
        // also removed.
        if (this.eliminateObj != null && go.name.Contains(this.eliminateObj.name))
        {
            Destroy(go);
            if (this.OnEliminate != null)
            {
                EventDelegate.Execute(this.OnEliminate);
            }
        }
    }

    void OnDrawGizmos()
    { 

    }

    void OnDrawGizmosSelected()
    {
       
    }
}
