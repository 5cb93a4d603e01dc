/*
 * Moves the object through a PathMap graph one segment at a time. MoveToRandomNode and MoveToExit
 * build a node list with PathMap.GetPath, starting from the node closest to the current position,
 * and PlanNextNode sizes a counter for the segment at nodeIndex as distance over speed. Update
 * ticks that counter, interpolates x and y between the two segment nodes while keeping z, advances
 * nodeIndex on expiry and sets reached once no segment remains. BounceBackNode interrupts this:
 * Update returns the object to the current node, then routes again with the next node blocked.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathEntity : CopyableBase {

    public PathMap pathMap;
    public float speed = 1;
    public float exitSpeed = 7;
    public PathNode exitNode;
    [HideInInspector]
    public bool reached = true;
    /// <summary>
    /// Halts segment movement but not a bounce in progress.
    /// </summary>
    public bool paused;

    private bool bounced;
    private Vector3 bouncedFrom = Vector3.zero;
    private List<PathNode> path;
    private int nodeIndex;
    private Counter duration;

    /// <summary>
    /// Copies route targets and speeds from the copy source's PathEntity; path progress is not
    /// copied.
    /// </summary>
    public override void Copy(CopyableBase copy)
    {
        base.Copy(copy);
        if(copy)
        {
            PathEntity _copyEntity = copy.GetComponent<PathEntity>();
            if(_copyEntity)
            {
                pathMap = _copyEntity.pathMap;
                exitNode = _copyEntity.exitNode;
                speed = _copyEntity.speed;
                exitSpeed = _copyEntity.exitSpeed;
            }
        }
    }
    public bool IsToLeft()
    {
        if(path != null && path.Count > 1 && nodeIndex + 1 < path.Count)
        {
            return path[nodeIndex + 1].transform.position.x < path[nodeIndex].transform.position.x;
        }
        return false;
    }
    public bool IsToRight()
    {
        if (path != null && path.Count > 1 && nodeIndex + 1 < path.Count)
        {
            return path[nodeIndex+1].transform.position.x > path[nodeIndex].transform.position.x;
        }
        return false;
    }
    /// <summary>
    /// True when the next node's y is lower than the current node's; IsToDown is the opposite test,
    /// and both are false when no next segment exists.
    /// </summary>
    public bool IsToUp()
    {
        if(path != null && path.Count > 1 && nodeIndex + 1 < path.Count)
        {
            return path[nodeIndex+1].transform.position.y < path[nodeIndex].transform.position.y;
        }
        return false;
    }
    public bool IsToDown()
    {
        if (path != null && path.Count > 1 && nodeIndex + 1 < path.Count)
        {
            return path[nodeIndex + 1].transform.position.y > path[nodeIndex].transform.position.y;
        }
        return false;
    }
    /// <summary>
    /// Not normalized, so its length is the segment length, unlike GetReversedDirection, which is
    /// unit length.
    /// </summary>
    public Vector3 GetDirection()
    {
        if(path != null && path.Count > 1 && nodeIndex + 1 < path.Count)
        {
            return path[nodeIndex + 1].transform.position - path[nodeIndex].transform.position;
        }
        return Vector3.zero;
    }
    public Vector3 GetReversedDirection()
    {
        if(path != null && path.Count > 1 && nodeIndex + 1 < path.Count)
        {
            return (path[nodeIndex].transform.position - path[nodeIndex + 1].transform.position).normalized;
        }
        return Vector3.zero;
    }
    /// <summary>
    /// Needs a path already set; the counter length is the distance from the current position back
    /// to path[nodeIndex] over speed, e.g. 2 units at speed 1 gives 2.
    /// </summary>
    public void BounceBackNode()
    {
        bounced = true;
        Vector3 _from = path[nodeIndex].transform.position;
        bouncedFrom = transform.position;
        Vector3 _to = bouncedFrom;
        duration = new Counter(Vector3.Distance(_from, _to) / speed);
        duration.Clamp();
    }
    public void MoveToRandomNode()
    {
        if(pathMap)
        {
            reached = false;
            PathNode _from = pathMap.GetClosetNode(transform.position);
            PathNode _to = pathMap.PickRandom(_from);
            nodeIndex = 0;
            // If PickRandom finds no node, _to is null, GetPath returns an empty list, and the
            // next Update sets reached.
            path = pathMap.GetPath(_from, _to);
            Debug.Log("Move From " + _from + " To " + _to);
            PlanNextNode();
        }
    }
    public void MoveToExit(PathNode node)
    {
        if (pathMap)
        {
            reached = false;
            PathNode _from = pathMap.GetClosetNode(transform.position);
            PathNode _to = node;
            nodeIndex = 0;
            path = pathMap.GetPath(_from, _to);
            Debug.Log("Move From " + _from + " To " + _to);
            PlanNextNode();
        }
    }

    /// <summary>
    /// A null counter marks that no segment is left to walk.
    /// </summary>
    void PlanNextNode()
    {
        if (path != null && path.Count > 1 && nodeIndex + 1 < path.Count)
        {
            Vector3 _from = path[nodeIndex].transform.position;
            Vector3 _to = path[nodeIndex + 1].transform.position;
            duration = new Counter(Vector3.Distance(_from, _to) / speed);
            duration.Clamp();
        }
        else
        {
            duration = null;
        }
    }

    void Update()
    {
        if (bounced)
        {
            if (duration != null && !duration.IsExpired())
            {
                duration.Tick(Time.deltaTime);
                if (nodeIndex < path.Count && nodeIndex >= 0)
                {
                    // Interpolates from the bounce point back to the current node.
                    Vector3 _position = Vector3.Lerp(bouncedFrom, path[nodeIndex].transform.position, duration.Percent());
                    transform.position = new Vector3(_position.x, _position.y, transform.position.z);
                }

                if (duration.IsExpired())
                {
                    PathNode _bouncedUnReachNode = null;
                    if (nodeIndex + 1 < path.Count)
                    {
                        _bouncedUnReachNode = path[nodeIndex+1];
                        // Blocking the node the object was heading to makes PickRandom and GetPath
                        // avoid it for this one replan; it is made reachable again right after.
                        _bouncedUnReachNode.canReach = false;
                    }
                    MoveToRandomNode();
                    bounced = false;
                    if(_bouncedUnReachNode)
                    {
                        _bouncedUnReachNode.canReach = true;
                    }
                }
            }
            // Skips normal movement for the whole bounce, including frames after its counter has
            // expired.
            return;
        }
        if (!reached && !paused)
        {
            if (path != null && path.Count > 1 && nodeIndex + 1 < path.Count)
            {
                if (duration != null && !duration.IsExpired())
                {
                    duration.Tick(Time.deltaTime);

                    if (nodeIndex + 1 < path.Count)
                    {
                        Vector3 _position = Vector3.Lerp(path[nodeIndex].transform.position, path[nodeIndex + 1].transform.position, duration.Percent());
                        transform.position = new Vector3(_position.x, _position.y, transform.position.z);
                    }

                    if (duration.IsExpired())
                    {
                        // Example: for path A, B, C, when the A-B counter expires nodeIndex
                        // becomes 1 and B-C is planned; after that, nodeIndex 2 leaves no segment
                        // and the else branch sets reached.
                        nodeIndex++;
                        PlanNextNode();
                    }
                }
            }
            else
            {
                reached = true;
            }
        }
    }
}
