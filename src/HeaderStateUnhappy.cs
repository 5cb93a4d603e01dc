/*
 * Sets the manager's Header face to Unhappy, then calls UpdateLockState once half a second has
 * strictly passed.
 */
using UnityEngine;
using DG.Tweening;

public class HeaderStateUnhappy : State<HeaderStateUnhappy> {
	private float duration;
	public override void OnEnter (BaseState prev)
	{
		manager.GetComponent<Header>().ChangeFace(HeaderFace.Unhappy);
		duration = 0.5f;
	}
	
	public override void OnUpdate()
	{
		duration -= Time.deltaTime;
		if (duration < 0)
			manager.GetComponent<Header>().UpdateLockState();
	}
	public override void OnExit(BaseState next)
	{
	}
}
