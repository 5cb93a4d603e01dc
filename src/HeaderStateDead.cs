/*
 * On entry it sets the manager's Header face to Dead; update and exit do nothing.
 */
using UnityEngine;

public class HeaderStateDead : State<HeaderStateDead> {
	public override void OnEnter (BaseState prev)
	{
		manager.GetComponent<Header>().ChangeFace(HeaderFace.Dead);

	}
	
	public override void OnUpdate()
	{
	}
	public override void OnExit(BaseState next){
	}
}
