/*
 * Graph vertex; links are one-way, and canReach false excludes it from routing.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathNode : MonoBehaviour
{
    public List<PathNode> links = new List<PathNode>();
    public bool canReach = true;
}
