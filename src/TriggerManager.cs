/*
 * Keeps every registered TriggerArea so they can all be re-enabled in one call.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerManager : Singleton<TriggerManager>
{
    private List<TriggerArea> triggers = new List<TriggerArea>();

    public void RegisterTrigger(TriggerArea area)
    {
        triggers.Add(area);
    }

    public void ClearAllTrigger()
    {
        triggers.Clear();
    }

    /// <summary>
    /// Calls Enable on each registered area, including disabled ones.
    /// </summary>
    public void ResetAllTrigger()
    {
        for (int i = 0; i < triggers.Count; i++)
        {
            triggers[i].Enable();
        }
    }
}
