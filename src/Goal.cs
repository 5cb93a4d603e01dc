/*
 * Ends a level when Complete is called. It spawns an unparented particle at the goal at unit
 * scale, raises the mission-complete achievement, flags the framework as ended and requests the
 * progress display.
 */
using UnityEngine;

public class Goal : MonoBehaviour
{
    bool activated;
    public GameObject particle;

    public void Complete()
    {
        if (particle)
        {
            GameObject go = Instantiate<GameObject>(particle);
            go.transform.parent = null;
            go.transform.position = this.transform.position;
            go.transform.localScale = Vector3.one;
        }
        AchievementManager.GetInstance().TriggerEvent(AchievementEvent.CompleteMission, this.gameObject);
        GameFrameWork.GetInstance().end = true;
        GameEventSystem.GetInstance().DispatchEvent(SystemEventType.ShowProgress);
    }
}
