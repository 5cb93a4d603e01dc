/*
 * A header state whose enter, update and exit hooks are all empty.
 */
using UnityEngine;
using DG.Tweening;

public class HeaderStateLock : State<HeaderStateLock> {
	public override void OnEnter (BaseState prev)
	{
	}
	
	public override void OnUpdate()
	{
	}
	public override void OnExit(BaseState next){
	}
}
