/*
 * Lets a trigger on a body part make a touched DamageDevice hit the part's parent rigidbody
 * object.
 */
using UnityEngine;

public class DamageDeviceDetect : MonoBehaviour {
    void OnTriggerEnter2D(Collider2D collider)
    {
        if(collider.GetComponent<DamageDevice>())
        {
            collider.GetComponent<DamageDevice>().Hit(this.GetComponentInParent<Rigidbody2D>().gameObject);
        }
    }
}
