/*
 * Reports trigger contacts from a child collider to its parents as OnChildTriggerEnter2D, filtered
 * by a layer mask, and reports OnChildTriggerExit2D when it is destroyed.
 */
using UnityEngine;

public class ChildTrigger : MonoBehaviour
{
    public LayerMask interactiveLayer;

    void OnTriggerEnter2D(Collider2D collider)
    {
        // Tests the bit at the collider's layer index, so only layers ticked in the mask get
        // through.
        if ((this.interactiveLayer & 1 << collider.gameObject.layer) != 0)
        {
            this.SendMessageUpwards("OnChildTriggerEnter2D", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnDestroy()
    {
        // Sent on every destroy whatever the layer, so a parent can drop its reference to this
        // child.
        this.SendMessageUpwards("OnChildTriggerExit2D", this, SendMessageOptions.DontRequireReceiver);
    }
}
