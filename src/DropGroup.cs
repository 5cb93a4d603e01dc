/*
 * Spawns a random number of weighted random drops at this object's position. When there are
 * several, they are spread in a circle.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropGroup : MonoBehaviour
{

    public void Drop(List<DropItem> list, int minDropCount, int maxDropCount, bool magnet = false)
    {
        // The int Random.Range excludes its upper bound, so the +1 makes maxDropCount reachable; a
        // result of zero spawns nothing.
        var dropCount = Random.Range(minDropCount, maxDropCount + 1);
        if (dropCount == 0)
        {
            return;
        }

        var angle = Random.Range(0, 360);
        // The ring starts at a random angle and steps by an integer share of 360, for example 3
        // drops step 120°, and 7 drops step 51°.
        var delta = 360 / dropCount;
        // A single drop stays on the spot; several drops each slide 1.6 to 2 units outward over
        // 0.75 s.
        var offset = dropCount > 1 ? Random.Range(1.6f, 2.0f) : 0.0f;

        while (dropCount > 0)
        {
            dropCount--;

            // Each drop is picked on its own, so the same prefab can appear several times; a null
            // pick spawns nothing but still uses up one count.
            var prefab = DropItem.Pick(list);
            if (prefab)
            {
                var clone = Instantiate(prefab, this.transform);

                clone.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, clone.transform.position.z);

                if (magnet)
                {
                    if (clone.GetComponent<GroupFood>())
                    {
                        clone.GetComponent<GroupFood>().magnet = true;
                    }

                    if (clone.GetComponent<Food>())
                    {
                        var mag = clone.GetComponent<Food>().gameObject.AddComponent<Magnet>();
                        mag.delay = 0.75f;
                    }
                }

                if (offset != 0f)
                {
                    Vector3 target = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0);
                    iTween.MoveTo(clone, clone.transform.position + target.normalized * offset, 0.75f);

                    angle += delta;
                }
            }
        }
    }
}

[System.Serializable]
public class DropItem
{
    public GameObject item;
    public int probability;

    /// <summary>
    /// Draws an index in [0, total weight) and returns the item whose weight band holds it; for
    /// weights 3 and 1, draws 0–2 give the first item and 3 gives the second. When the weights are
    /// all zero or the list is empty, it returns null.
    /// </summary>
    public static GameObject Pick(List <DropItem> list)
    {
        int totalWeight = 0;
        for (int i = 0; i < list.Count; ++i)
        {
            totalWeight += list[i].probability;
        }
        var rand = Random.Range(0, totalWeight);
        int weight = 0;

        for (int i = 0; i < list.Count; ++i)
        {
            if (rand >= weight && rand < weight + list[i].probability)
            {
                return list[i].item;
            }
            weight += list[i].probability;
        }

        return null;
    }
}
