/*
 * Counts distinct objects inside a 2D trigger whose name contains countObj's name, and fires event
 * lists as that count changes. The enter and exit handlers add or remove the object, using the
 * parent Creature's object and name when there is one. They ignore disabled colliders and
 * colliders carrying a Range. Each frame Update compares the list size with the last seen count
 * and fires OnChange, then OnUnCounted when the count drops below count, then OnCounted while it
 * is at or above count. Once a second, entries for destroyed objects are pruned.
 */
using UnityEngine;
using System.Collections.Generic;

public class AreaCounter : MonoBehaviour
{
    public GameObject countObj;
    public int count = 1;
    private int current;

    public List<EventDelegate> OnChange = new List<EventDelegate>();
    public List<EventDelegate> OnCounted = new List<EventDelegate>();
    public List<EventDelegate> OnUnCounted = new List<EventDelegate>();

    private List<GameObject> entity = new List<GameObject>();

    /// <summary>
    /// One-second counter that Update uses to prune list entries whose objects were destroyed while
    /// inside the trigger.
    /// </summary>
    private Counter duration = new Counter(1);

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.enabled) return;
        if (collision.GetComponent<Range>()) return;

        Creature creature = collision.GetComponentInParent<Creature>();
        GameObject target = collision.gameObject;

        string name = creature != null ? creature.name : target.name;

        if (creature != null)
        {
            target = creature.gameObject;
        }

        // Keying on the Creature's root object means several colliders under one creature count as
        // one entry.
        if (countObj != null && name.Contains(countObj.name) && !entity.Contains(target))
        {
            entity.Add(target);
        }


    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (!collision.enabled) return;
        if (collision.GetComponent<Range>()) return;

        Creature creature = collision.GetComponentInParent<Creature>();
        GameObject target = collision.gameObject;

        if (creature != null)
        {
            target = creature.gameObject;
        }


        // Resolves the name the same way as the enter handler, so an object that passed the name
        // test on entry also passes it on exit.
        string name = collision.GetComponentInParent<Creature>() != null ? collision.GetComponentInParent<Creature>().name : collision.name;
       

        if (countObj != null && name.Contains(countObj.name) && entity.Contains(target))
        {
            entity.Remove(target);
        }





    }

    void Update()
    {
        duration.Tick(Time.deltaTime);

        if (duration.IsExpired())
        {
            duration.Reset();
            // Iterates a copy because entity is modified inside the loop; Unity's overloaded ==
            // makes destroyed objects compare equal to null.
            var checklist = new List<GameObject>(entity.ToArray());
            for (int i = 0; i < checklist.Count; i++)
            {
                if (checklist[i] == null)
                {
                    entity.Remove(checklist[i]);
                }
            }
        }


        if (current != entity.Count)
        {


            if (OnChange != null)
            {
                EventDelegate.Execute(OnChange);

                // On this path the goal sound plays only when the count grew.
                if (entity.Count > current)
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySound("Play_UI_Banana_Goal", false, gameObject);
                }
            }
            // Fires when the count drops below the target from at or above it.
            if (current >= count && entity.Count < count)
            {
                EventDelegate.Execute(OnUnCounted);
            }

            current = entity.Count;
            // Fires on every change that leaves the count at or above count, not only the first
            // crossing; for example, with count 1, going from 1 to 2 fires OnCounted again.
            if (current >= count)
            {
                EventDelegate.Execute(OnCounted);
                MonoSingleton<SoundManager>.GetInstance().PlaySound("Play_UI_Banana_Goal", false, gameObject);
            }


        }
    }

    private void OnDestroy()
    {
        OnChange.Clear();
        OnCounted.Clear();
        entity.Clear();
    }
}
