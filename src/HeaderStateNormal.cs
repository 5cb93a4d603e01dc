/*
 * On entry it sets the manager's Header face to Normal; update and exit do nothing.
 */
using UnityEngine;
using DG.Tweening;

public class HeaderStateNormal : State<HeaderStateNormal> {
	public override void OnEnter (BaseState prev)
	{
		manager.GetComponent<Header>().ChangeFace(HeaderFace.Normal);
	}
	
	public override void OnUpdate()
	{
	}
	public override void OnExit(BaseState next){
	}
}
