/*
 * Shows the hurt face on the player's unlocked header for half a second. Once the timer runs out
 * it switches to the Normal state and calls Player.Angry(-1). GetTime exposes the time left.
 */
using UnityEngine;

public class HeaderStateHurt : State<HeaderStateHurt> {
	private float duration;

	public override void OnEnter (BaseState prev)
	{
		MonoSingleton<Player>.GetInstance().GetUnLockedHeader<Header>().ChangeFace(HeaderFace.Hurt);
		duration = 0.5f;
	}
	
	public float GetTime(){return duration;}

	public override void OnUpdate()
	{
		duration -= Time.deltaTime;
		if (duration <= 0)
		{
			manager.GoToState<HeaderStateNormal>();
			MonoSingleton<Player>.GetInstance().Angry(-1);
		}
	}

	public override void OnExit(BaseState next){
	}
}
