/*
 * Declares SpeedProperty, a serializable group of tuning values with defaults, and
 * HeaderStateAngry, a state whose enter, update and exit hooks are empty.
 */
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class SpeedProperty
{
	public float speed = 1;
	public Color color = Color.red;
	public float emit = 1;
	public float animSpeed = 1.5f;
	public float centerWith = 1;
	public float capWith = 1;
}

public class HeaderStateAngry : State<HeaderStateAngry> {
	private float duration;
	public override void OnEnter (BaseState prev)
	{
	}
	public override void OnUpdate()
	{
	}
	public override void OnExit(BaseState next){
	}
}
