/*
 * Plays an ending sequence by chaining Spine animations on track 0. Free saves progress and plays
 * "loose", whose completion runs StandUp: it switches the music, brakes the player, triggers the
 * completion achievement and plays "standup". That animation's completion calls Ready for
 * "happy_ready", then Happy loops "happy" and starts Congrates, which ends the game and shows
 * progress after three seconds.
 */
using UnityEngine;
using System.Collections;
using Spine;
using Spine.Unity;

public class Master : Creature
{
	public GameObject particle;

	void OnReady(TrackEntry trackEntry)
	{
		// Each completion handler unsubscribes itself before starting the next step, so every
		// completion advances the chain exactly once.
		anim.AnimationState.GetCurrent(0).Complete -= OnReady;
		Ready();
	}

	void OnHappy(TrackEntry trackEntry)
	{
		anim.AnimationState.GetCurrent(0).Complete -= OnHappy;
		Happy();
	}

	public void Happy()
	{
		if (anim)
		{
			anim.AnimationState.SetAnimation(0, "happy", true);

			StartCoroutine(Congrates());
		}
	}

	public void Ready()
	{
		if (anim)
		{
			anim.AnimationState.SetAnimation(0, "happy_ready", false);
			anim.AnimationState.GetCurrent(0).Complete += OnHappy;
		}
	}

	public void StandUp(TrackEntry trackEntry)
	{
		SoundManager.GetInstance().SwitchBgm("Story_End");
		anim.AnimationState.GetCurrent(0).Complete -= StandUp;
		Player.GetInstance().brake = true;
		AchievementManager.GetInstance().TriggerEvent(AchievementEvent.CompleteMission, gameObject);
		anim.AnimationState.SetAnimation(0, "standup", false);

		anim.AnimationState.GetCurrent(0).Complete += OnReady;
	}

	public string SE_on_free = "Play_PA_Enemy";
	public void Free()
	{


		if (GetComponent<ShakeEntity>())
		{
			GetComponent<ShakeEntity>().enabled = false;
		}
		ProcedureManager.GetInstance().Record();	//通关信息保存
		ProcedureManager.GetInstance().SaveRecordInformation();
		SoundManager.GetInstance().PlaySound(SE_on_free, false, gameObject);
		if (anim)
		{
			anim.AnimationState.SetAnimation(0, "loose", false);
			anim.AnimationState.GetCurrent(0).Complete += StandUp;
		}
	}


	private SkeletonAnimation anim;

	public override void Init()
	{
		base.Init();
		// anim is only set here. Free, Ready and Happy skip their animation if no
		// SkeletonAnimation was found.
		anim = GetComponentInChildren<SkeletonAnimation>();
	}

	public IEnumerator Congrates()
	{
		yield return new WaitForSeconds(3.0f);
		GameFrameWork.GetInstance().end = true;
		GameEventSystem.GetInstance().DispatchEvent(SystemEventType.ShowProgress);
		if (ProcedureManager.GetInstance() != null)
		{
			ProcedureManager.GetInstance().Record();	//通关信息保存
		}

	}

}
