using UnityEngine;

/// <summary>
/// Marks a creature's ground-shadow child.
/// </summary>
public class Shadow : MonoBehaviour
{
}
