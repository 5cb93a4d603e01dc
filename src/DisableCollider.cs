/*
 * Tracks trigger colliders whose parent Creature's name, or else their own object name, contains
 * disableObj's name while they overlap this trigger. Activate then turns off those that are still
 * enabled triggers.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableCollider : MonoBehaviour {

    private List<Collider2D> colliders = new List<Collider2D>();

    public GameObject disableObj;

    public void Activate() {
        Debug.Log("Activate " + colliders.Count);
        for (int i = 0; i < colliders.Count; i++) {
            // Destroyed colliders stay in the list and compare equal to null, so they are skipped.
            // Non-trigger or already disabled colliders are left alone.
            if (colliders[i] != null && colliders[i].enabled && colliders[i].isTrigger) {
                colliders[i].enabled = false;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.GetComponent<Range>()) {
            //交互范围碰撞，不处理
            return;
        }

        Creature body = collision.GetComponentInParent<Creature>();
        GameObject hitObject = collision.gameObject;
        // The parent Creature's name is preferred, so a child collider of a creature matches by
        // the creature's name. For example, disableObj "Boss" matches a creature named
        // "Boss(Clone)".
        string objName = body != null ? body.name : hitObject.name;

        if (disableObj != null && objName.Contains(disableObj.name) && !colliders.Contains(collision)) {
            Debug.Log("ADD " + collision);
            colliders.Add(collision);
        }
    }

    private void OnTriggerExit2D(Collider2D collision) {
        if (collision.GetComponent<Range>()) {
            //交互范围碰撞，不处理
            return;
        }

        string objName = collision.GetComponentInParent<Creature>() != null ? collision.GetComponentInParent<Creature>().name : collision.name;

        // Only a collider that was added on enter is removed, so an exit from a collider that
        // never matched changes nothing.
        if (disableObj != null && objName.Contains(disableObj.name) && colliders.Contains(collision)) {
            Debug.Log("REMOVE " + collision);
            colliders.Remove(collision);
        }
    }

    private void OnDestroy() {
        colliders.Clear();
    }
}
