/*
 * Start collects the CPC_WayPoint paths under this object and hooks OnPathComplete onto each one's
 * completion list, so finishing one path starts the next. After the last path, it either restarts
 * from the first when loop is set or runs OnCompletePath. Pause, resume and start act only on the
 * current path, and Change points every path's selectedCamera at the given body.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the child CPC_WayPoint components one after another, in hierarchy order.
/// </summary>
public class SequencePath: MonoBehaviour {
    private List<CPC_WayPoint> paths;
    private int current = 0;
    public List<EventDelegate> OnCompletePath = new List<EventDelegate>();
    public bool loop;

    public void PausePath() {
        if (current < paths.Count && current >= 0)
        {
            paths[current].PausePath();
        }
    }

    public void ResumePath() {
        if (current < paths.Count && current >= 0)
        {
            paths[current].ResumePath();
        }
    }

    public void StartPath() {
        if (current < paths.Count && current >= 0) {
            paths[current].StartPath();
        }
    }

    public void OnPathComplete() {
        current++;
        if (current < paths.Count) {
            StartPath();
        } else {
            // Without loop, current stays one past the end, so later StartPath, PausePath and
            // ResumePath calls do nothing.
            if (!loop) {
                EventDelegate.Execute(OnCompletePath);
            } else {
                current = 0;
                StartPath();
            }
        }
    }

    void Start() {
        CPC_WayPoint[] path = GetComponentsInChildren<CPC_WayPoint>();
        paths = new List<CPC_WayPoint>(path);
        for (int i = 0; i < paths.Count; i++) {
            paths[i].OnCompletePath.Add(new EventDelegate(this, nameof(OnPathComplete)));
        }
    }

    public void Change(GameObject body) {
        for (int i = 0; i < paths.Count; i++) {
            paths[i].selectedCamera = body.transform;
        }
    }
}
