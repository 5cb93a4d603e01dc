/*
 * Holds the level's list of checkpoints and the one currently activated. Init must run before any
 * other call, because it creates the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckPointManager : Singleton<CheckPointManager>
{
    CheckPointer activatedPointer;

    private List<CheckPointer> pointers;

    public void Clear()
    {
        pointers.Clear();
    }

    public override void Init()
    {
        base.Init();
        pointers = new List<CheckPointer>();
    }


    public int GetActivatedPointerIndex()
    {
        // Returns 0 when none is activated; an activated pointer missing from the list gives
        // IndexOf's -1.
        if (activatedPointer)
        {
            return pointers.IndexOf(activatedPointer);
        }
        return 0;
    }

    public CheckPointer GetPointerByIndex(int index)
    {
        // An index past the end returns null.
        if (index < pointers.Count)
        {
            return pointers[index];
        }
        return null;
    }

    public int GetAllCheckPointerCount()
    {
        return pointers.Count;
    }

    public void AddCheckPointer(CheckPointer pointer)
    {
        pointers.Add(pointer);
    }

    public void SetActivatedPointer(CheckPointer pointer)
    {
        activatedPointer = pointer;
    }

    public CheckPointer GetActivatedPointer()
    {
        return activatedPointer;
    }

    /// <summary>
    /// Clears only the activated reference; Clear empties the list itself.
    /// </summary>
    public void RemoveAllCheckPointer()
    {
        activatedPointer = null;
    }
}
