/*
 * When destroyed after ChangeStageTwo, switches the music to the boss-end track. It also
 * dispatches BossClear if its EnemyEntity has no hit points left.
 */
using UnityEngine;

public class Boss : MonoBehaviour {

	public bool stageTwo;

	public bool alwaysShow;


    public bool isDLC = false;

    void OnDestroy(){
		if (stageTwo) {
            if (MonoSingleton<SoundManager>.GetInstance())
            {
                EnemyEntity enemyEntity = this.GetComponent<EnemyEntity>();
                if(enemyEntity != null && enemyEntity.realHitPoint <= 0)
                    Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.BossClear);
                MonoSingleton<SoundManager>.GetInstance().ChangeToBossEnd();
            }
		}
	}

	public void ChangeStageTwo(){
		stageTwo = true;
	}
}
