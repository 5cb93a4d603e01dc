/*
 * Switches to the boss-end music and dispatches BossClear when Excute is called.
 */
using UnityEngine;

public class EndBossBgm : MonoBehaviour
{
    public void Excute()
    {
        MonoSingleton<SoundManager>.GetInstance().ChangeToBossEnd();
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.BossClear);

    }
}
