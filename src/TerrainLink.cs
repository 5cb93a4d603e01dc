using UnityEngine;

/// <summary>
/// Marks an object with a TerrainLinkType.
/// </summary>
public class TerrainLink : MonoBehaviour
{
    public TerrainLinkType type;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
