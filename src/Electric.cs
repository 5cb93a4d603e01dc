/*
 * After the base view handling, starts one named sound on entering view and plays another on
 * leaving.
 */
using UnityEngine;

public class Electric : Creature {
	public override void OnEnterView() {
		base.OnEnterView();

		MonoSingleton<SoundManager>.GetInstance().PlaySound("Play_Buzz_LP");
	}

	public override void OnLeaveView() {
		base.OnLeaveView();

		MonoSingleton<SoundManager>.GetInstance().PlaySound("Stop_Buzz_LP");
	}
}
