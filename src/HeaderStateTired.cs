/*
 * On entry it sets the manager's Header face to Tired; update and exit do nothing.
 */
using UnityEngine;
using DG.Tweening;

public class HeaderStateTired : State<HeaderStateTired> {
	private float duration;
	public override void OnEnter (BaseState prev)
	{
		manager.GetComponent<Header>().ChangeFace(HeaderFace.Tired);
	}
	
	public override void OnUpdate()
	{
	}
	public override void OnExit(BaseState next){
	}
}
