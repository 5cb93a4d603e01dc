/*
 * Holds only public tunable values for a chain of links and defines no behaviour.
 */
using UnityEngine;

public class Chain : MonoBehaviour
{
    public int chainCount = 6;
    public float chainDistance = 0.2f;
    public float maxChainDistance = 0.5f;
    public Vector2 chainSize = Vector2.one;
    public float chainMass = 0.1f;
    public float frequency = 7f;
}
