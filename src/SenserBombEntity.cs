/*
 * A bomb whose fuse runs forward while its sensor sees a target, and runs backwards revertSpeed
 * times faster once the target leaves. Update polls the sensor each frame and fires the entered
 * and left events on changes. Once the counter's duration reaches unRevertbleTime it calls
 * UnRevert, and a leaving target reverses the fuse only while duration is below that.
 */
using UnityEngine;
using System.Collections.Generic;

public class SenserBombEntity : BombEntity {
	public Range sensor;
	bool hasTarget;
	protected bool revert;
	protected bool unrevert;

	public List<EventDelegate> OnEntered = new List<EventDelegate>();
	public List<EventDelegate> OnUnRevert = new List<EventDelegate>();
	public List<EventDelegate> OnLeaved = new List<EventDelegate>();
	public float revertSpeed = 2f;
	public float unRevertbleTime = 3f;

	public override void Copy(CopyableBase copy){
		base.Copy (copy);
		if(copy){
			SenserBombEntity sbe = copy.GetComponent<SenserBombEntity>();
			if(sbe){
				revertSpeed = sbe.revertSpeed;
			}
		}
	}

	public override void Check(){
		Singleton<AchievementManager>.GetInstance().TriggerEvent(AchievementEvent.KillFrog, gameObject);
		Singleton<AchievementManager>.GetInstance().TriggerEvent(AchievementEvent.KillEnemy, gameObject);
	}

	public override void Trigger(){
		base.Trigger();
		revert = false;
	}

	public void Revert(){
		revert = true;
	}

	public void UnRevert(){
		if(!trigger){
			Trigger();
		}
		unrevert = true;
		// Raising duration to unRevertbleTime keeps Update from reverting the bomb afterwards.
		if(storageDuration.duration < unRevertbleTime){
			storageDuration.duration = unRevertbleTime;
		}
		EventDelegate.Execute(OnUnRevert);
	}

	protected override float GetDeltaTime(){
		// Example: revertSpeed 2 at 60 frames per second gives −0.033 per frame while reverting
		// and +0.017 otherwise.
		return revert ? -Time.deltaTime * revertSpeed : Time.deltaTime;
	}

	protected override void Init(){
		base.Init();
		if(!sensor){
			throw new System.Exception("Sensor not be set");
		}
	}

	void UpdateRevert(){
		// The hint is hidden once the reversed fuse is back at zero.
		if (revert && hint && storageDuration.Percent() <= 0) {
			hint.gameObject.SetActive(false);
		}
	}

	void Update(){
		if(sensor){
			Collider2D target = sensor.GetClosestTarget();
			if(target){
				// Trigger also clears revert, so a returning target resumes the forward count.
				if(!hasTarget){
					Trigger();
					EventDelegate.Execute(OnEntered);
				}
				hasTarget = true;
				if(!unrevert && storageDuration.duration >= unRevertbleTime){
					UnRevert();
				}
			}else{
				if(hasTarget && storageDuration.duration < unRevertbleTime){
					Revert();
					EventDelegate.Execute(OnLeaved);
				}
				hasTarget = false;
			}
			UpdateBomb();
			UpdateRevert();
		}
	}
}
