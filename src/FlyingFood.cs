/*
 * Moves the foods of this object's GroupFood along a waypoint path as a chain, spaced by a fixed
 * slice of path time. Start takes one loop's length from the path's playOnAwakeTime. Update
 * advances a counter and places each food at its own share of the path.
 */
using UnityEngine;
using System.Collections.Generic;
[RequireComponent(typeof(GroupFood))]
public class FlyingFood : CopyableBase
{
    public float unitDeltaTime = 0.2f;
    float time = 0;
    public bool playOnAwake = true;
    public bool loop = true;
    Counter duration;

    public CPC_WayPoint path;

    List<Food> foods;

    public override void Copy(CopyableBase copy)
    {
        base.Copy(copy);

        if (copy)
        {
            FlyingFood f = copy.GetComponent<FlyingFood>();
            if (f)
            {
                if (path)
                {
                    DestroyImmediate(path.gameObject);
                }

                if (f.path)
                {
                    path = Instantiate<CPC_WayPoint>(f.path, this.transform).GetComponent<CPC_WayPoint>();
                    path.name = f.path.name;
                }
            }
        }
    }
    void Start()
    {
        foods = GetComponentInChildren<GroupFood>().foods;
        this.time = path.playOnAwakeTime;
        duration = new Counter(this.time);
        duration.Clamp();
    }

    public void StartPath()
    {
        playOnAwake = true;
    }

    void Update()
    {
        if (playOnAwake && path && foods != null)
        {
            if (foods.Count > 0)
            {
                duration.Tick(Time.deltaTime);
                if (duration.IsExpired())
                {
                    // The timer only advances while foods remain; at the end of a loop it
                    // restarts, or, without loop, the whole group is deactivated.
                    if (loop)
                    {
                        duration.Reset();
                    }
                    else
                    {
                        this.gameObject.SetActive(false);
                    }
                }
            }

            // Each index adds unitDeltaTime / time of path: 0.2 / 4 gives 0.05, so food 2 at
            // percent 0.97 sits at 1.07 % 1 = 0.07. Inactive foods still advance accu, which keeps
            // the gaps fixed after some are eaten.
            float localUnitTime = unitDeltaTime / this.time;
            float accu = 0;
            for (int i = 0; i < foods.Count; i++)
            {
                if (foods[i] != null && foods[i].gameObject.activeInHierarchy)
                {
                    Vector3 pos = path.GetPosition((duration.Percent() + accu * localUnitTime) % 1f, true);
                    pos.z = 0;
                    foods[i].transform.localPosition = pos;
                }
                accu += 1f;
            }
        }
    }
}
