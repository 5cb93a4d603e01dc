/*
 * Holds the PathNode children found in Awake and answers routing queries over them. PickRandom
 * chooses a destination, GetClosetNode maps a world position to its nearest node, and GetPath
 * walks links greedily toward a target.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathMap : MonoBehaviour {

    private List<PathNode> nodes;

    void Awake()
    {
        PathNode[] _nodes = GetComponentsInChildren<PathNode>();
        nodes = new List<PathNode>();
        if(_nodes != null)
        {
            for(int i = 0; i < _nodes.Length; i++)
            {
                nodes.Add(_nodes[i]);
            }
        }
    }
    
	/// <summary>
	/// Makes at most nodes.Count random picks, so it can return null even when valid nodes exist,
	/// and it is sure to return null when no other reachable node exists.
	/// </summary>
	public PathNode PickRandom(PathNode except)
    {
        PathNode _rtn = null;
        int _maxTried = nodes.Count;
        while(_maxTried > 0)
        {
            _maxTried--;
            PathNode _pickedNode = nodes[Random.Range(0, nodes.Count)];
            if(_pickedNode != except && _pickedNode.canReach)
            {
                _rtn = _pickedNode;
                break;
            }
        }
        return _rtn;
    }

    /// <summary>
    /// At each step it moves to the unvisited, reachable link nearest the target in straight-line
    /// distance, following only the walker's own links. The result starts at from, is not sure to
    /// be shortest, and ends short of to at a dead end or when the visited count reaches the node
    /// count. Either endpoint outside the map yields an empty list.
    /// </summary>
    public List<PathNode> GetPath(PathNode from, PathNode to)
    {
        List<PathNode> _rtn = new List<PathNode>();
        if(nodes.Contains(from) && nodes.Contains(to))
        {
            List<PathNode> _walked = new List<PathNode>();
            PathNode _walker = from;
            _walked.Add(_walker);
            _rtn.Add(_walker);
            while (_walker != to && _walked.Count < nodes.Count)
            { 
                float _closestDistance = float.MaxValue;
                PathNode _closestNode = null;
                for(int i = 0; i < _walker.links.Count; i++)
                {
                    PathNode _link = _walker.links[i];
                    if(!_walked.Contains(_link) && _link.canReach)
                    {
                        float _distance = Vector3.Distance(to.transform.position, _link.transform.position);
                        if(_distance < _closestDistance)
                        {
                            _closestNode = _link;
                            _closestDistance = _distance;
                        }
                    }
                }
                if(!_closestNode)
                {
                    break;
                }
                _walker = _closestNode;
                _walked.Add(_walker);
                _rtn.Add(_walker);
            }
        }
        return _rtn;
    }

    public Vector3 GetClosetPosition(Vector3 from)
    {
        PathNode _node = GetClosetNode(from);
        if(_node)
        {
            return _node.transform.position;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Linear scan that returns null on an empty map; GetClosetPosition then falls back to
    /// Vector3.zero.
    /// </summary>
    public PathNode GetClosetNode(Vector3 from)
    {
        float _distance = float.MaxValue;
        PathNode _rtn = null;
        for(int i = 0; i < nodes.Count; i++)
        {
            float _tmpDistance = Vector3.Distance(nodes[i].transform.position, from);
            if(_tmpDistance < _distance)
            {
                _rtn = nodes[i];
                _distance = _tmpDistance;
            }
        }
        return _rtn;
    }
}
