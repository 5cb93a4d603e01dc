/*
 * Shows the happy face on the player's unlocked header for one second, then calls UpdateLockState
 * on the manager's Header from each update once the timer runs out.
 */
using UnityEngine;
using DG.Tweening;

public class HeaderStateHappy : State<HeaderStateHappy> {
	private float duration;

	public override void OnEnter (BaseState prev)
	{
		MonoSingleton<Player>.GetInstance().GetUnLockedHeader<Header>().ChangeFace(HeaderFace.Happy);
		duration = 1;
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
