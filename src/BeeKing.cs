/*
 * Destroys the king once its small bees are gone. Each small-bee death event makes it search under
 * "Flying/SmallBee" for AIEntity components, and the listener added in Start is removed in
 * OnDestroy.
 */
using UnityEngine;

public class BeeKing : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Singleton<GameEventSystem>.GetInstance().AddEventListener(GameEventType.Part_L08_SmallBeeDead, OnSmallBeeDead);
    }

    private void OnSmallBeeDead(GameEvent evt)
    {
        Transform SmallBees = transform.Find("Flying/SmallBee");
        if (SmallBees)
        {
            AIEntity[] aiEntities = SmallBees.GetComponentsInChildren<AIEntity>();
            // By default GetComponentsInChildren skips inactive objects, so inactive bees do not
            // count.
            if (aiEntities == null || aiEntities.Length==0)
            {
                Destroy(gameObject);
            }
        }
    }

    void OnDestroy()
    {
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(GameEventType.Part_L08_SmallBeeDead, OnSmallBeeDead);
    }
}
