/*
 * Scrolls the main texture offset of the listed materials at speed units per second, and resets
 * each offset to zero on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class TerrainUV : MonoBehaviour {

    public List<Material> materials = new List<Material>();
    /// <summary>
    /// uv速度
    /// </summary>
    public Vector2 speed = Vector2.zero;
    private Vector2 offset = Vector2.zero;

    void Update() {
        // A speed of magnitude 0.01 or less leaves the offset unchanged.
        if (materials.Count > 0 && speed.magnitude > 0.01f) {
            offset += Time.deltaTime * speed;
            // The remainder keeps each component within (-1, 1). For example, x = 1.2 becomes 0.2.
            offset.x = offset.x % 1;
            offset.y = offset.y % 1;
            for (int i = 0; i < materials.Count; i++) {
                materials[i].SetTextureOffset("_MainTex", offset);
            }
        }
    }

    private void OnDestroy() {
        if(materials.Count > 0) {
            for (int i = 0; i < materials.Count; i++) {
                materials[i].SetTextureOffset("_MainTex", Vector2.zero);
            }
        }
    }
}
