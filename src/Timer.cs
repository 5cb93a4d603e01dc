/*
 * Counts time down on each external Tick call, running OnTick on every call and OnComplete when
 * time reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class Timer : MonoBehaviour
{
    public int time = 1;
    public List<EventDelegate> OnTick = new List<EventDelegate>();
    public List<EventDelegate> OnComplete = new List<EventDelegate>();

    public void Tick()
    {
        time--;
        EventDelegate.Execute(OnTick);
        // Exact equality: starting at 1, the first Tick completes; later ticks go negative and
        // never complete again.
        if (time == 0)
        {
            EventDelegate.Execute(OnComplete);
        }


    }
}
