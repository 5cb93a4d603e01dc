/*
 * On entry it sets the manager's Header face to Exhaust; update and exit do nothing.
 */
using UnityEngine;
using DG.Tweening;

public class HeaderStateExhaust : State<HeaderStateExhaust> {
	public override void OnEnter (BaseState prev)
	{
		manager.GetComponent<Header>().ChangeFace(HeaderFace.Exhaust);
	}
	
	public override void OnUpdate()
	{
	}
	public override void OnExit(BaseState next){
	}
}
