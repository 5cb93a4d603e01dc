/*
 * Shows the hit face on the player's unlocked header for half a second, then calls UpdateLockState
 * on the manager's Header once the timer runs out.
 */
using UnityEngine;

public class HeaderStateHit : State<HeaderStateHit> {
	private float duration;

	public override void OnEnter (BaseState prev)
	{
		MonoSingleton<Player>.GetInstance().GetUnLockedHeader<Header>().ChangeFace(HeaderFace.Hit);
		duration = 0.5f;
	}
	
	public override void OnUpdate()
	{
		duration -= Time.deltaTime;
		if (duration <= 0)
			manager.GetComponent<Header>().UpdateLockState();
	}
	public override void OnExit(BaseState next){
	}
}
