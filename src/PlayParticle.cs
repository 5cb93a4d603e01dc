/*
 * Play spawns a copy of the particle prefab as a child at this object's position.
 */
using UnityEngine;

public class PlayParticle : MonoBehaviour {

    public GameObject particle;

    public void Play() {
        if (particle) {
            GameObject clone = Instantiate(particle, transform);
            clone.transform.position = transform.position;
        }
    }
}
