/*
 * Sets an object's z position from its GameLayer, either in Start or through the static SetLayer.
 */
using UnityEngine;

public class GameLayerSet : MonoBehaviour {
    public GameLayer layer;

    private void Start()
    {
        SetLayer(this.gameObject, layer);
    }

    public static void SetLayer(GameObject obj, GameLayer layer)
    {
        if(layer < GameLayer.Creature3)
        {
            if (layer == GameLayer.Performance)
            {
                obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, 14);
            } else
            {
                // For layers below Creature3 other than Performance, z = 0.5 * (4 - layer). For
                // example, a layer value of 1 gives z 1.5.
                obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, 0.5f * (4 - (int)layer));
            }
        } else if (layer == GameLayer.GameUI)
        {
            // UI and particle layers are offset from the main camera's current z, by +1 and +0.5.
            obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, Camera.main.transform.position.z + 1);
        } else if (layer == GameLayer.GameParticle)
        {
            obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, Camera.main.transform.position.z + 0.5f);
        }
        else
        {
            // Any remaining layer gets z = -0.5 * layer. For example, a layer value of 6 gives z
            // -3.
            obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, -0.5f * (int)layer);
        }
    }
}
