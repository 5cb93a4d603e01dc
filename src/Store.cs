/*
 * Drives a shop stand's Spine animation and two hint objects from global game events and player
 * taps. Awake subscribes Open, OpenInstant and OnPowerUp to the shared GameEventSystem, and
 * OnDestroy removes the same three. Open plays "open" only from the "close" animation and
 * announces the Go UI a second later, while OpenInstant jumps straight to looping "idle". Tap
 * plays "hit", then after a short delay brakes the player and asks for the shop to be shown.
 * OnIdle returns any finished one-shot animation to "idle".
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class Store : MonoBehaviour
{
	/// <summary>
	/// A cached wait that every _GoShop run reuses.
	/// </summary>
	WaitForSeconds delay = new WaitForSeconds(0.6f);
	SkeletonAnimation anim;
	public GameObject marker;
	public GameObject hinter;
	public string SE_onPa = "Play_PA_Ground";

	void Awake(){
		anim = this.GetComponentInChildren<SkeletonAnimation>(true);
		if (marker) {
			marker.gameObject.SetActive (false);
		}
		if (hinter) {
			hinter.gameObject.SetActive (false);
		}
		Singleton<GameEventSystem>.GetInstance ().AddEventListener (SystemEventType.StoreOpen, Open);
		Singleton<GameEventSystem>.GetInstance ().AddEventListener (SystemEventType.StoreOpenInstant, OpenInstant);
		Singleton<GameEventSystem>.GetInstance ().AddEventListener (SystemEventType.PowerUpChange, OnPowerUp);
	}

	void OnDestroy(){
		Singleton<GameEventSystem>.GetInstance ().RemoveEventListener (SystemEventType.PowerUpChange, OnPowerUp);
		Singleton<GameEventSystem>.GetInstance ().RemoveEventListener (SystemEventType.StoreOpenInstant, OpenInstant);
		Singleton<GameEventSystem>.GetInstance ().RemoveEventListener (SystemEventType.StoreOpen, Open);
	}

	public void Open(GameEvent evt){
		// If the stand is already opening, idle or hit, a repeated StoreOpen event does nothing.
		if(anim.AnimationState.GetCurrent(0).animation.name == "close"){
			if (marker) {
				marker.gameObject.SetActive (MonoSingleton<PowerUpManager>.GetInstance ().CanAffordAny ());
			}
			if (hinter) {
				// && binds tighter than ||, so the hinter shows when the player is below max HP
				// and can afford HP, or when anything at all is affordable.
				hinter.gameObject.SetActive (MonoSingleton<Player>.GetInstance ().realHitPoint < MonoSingleton<Player>.GetInstance ().maxHitPoint && MonoSingleton<PowerUpManager>.GetInstance ().CanAffordHP () || MonoSingleton<PowerUpManager>.GetInstance ().CanAffordAny ());
			}
			anim.AnimationState.SetAnimation(0, "open", false);
			// The handler is added to this one track entry; OnIdle removes it before switching to
			// the looping idle, so handlers do not pile up.
			anim.AnimationState.GetCurrent(0).Complete += OnIdle;
			StartCoroutine(ShowGoUI());
		}
	}

	IEnumerator ShowGoUI(){
		yield return new WaitForSeconds (1);
		Singleton<GameEventSystem>.GetInstance ().DispatchEvent (SystemEventType.ShowGo);
	}

	public void OnPowerUp(GameEvent evt){
		if (marker) {
			marker.gameObject.SetActive (MonoSingleton<PowerUpManager>.GetInstance ().CanAffordAny ());
		}
		if (hinter) {
			hinter.gameObject.SetActive (MonoSingleton<Player>.GetInstance ().realHitPoint < MonoSingleton<Player>.GetInstance ().maxHitPoint && MonoSingleton<PowerUpManager>.GetInstance ().CanAffordHP () || MonoSingleton<PowerUpManager>.GetInstance ().CanAffordAny ());
		}
	}

	public void OpenInstant(GameEvent evt){
		anim.AnimationState.SetAnimation(0, "idle", true);
		if (marker) {
			marker.gameObject.SetActive (MonoSingleton<PowerUpManager>.GetInstance ().CanAffordAny ());
		}
		if (hinter) {
			hinter.gameObject.SetActive (MonoSingleton<Player>.GetInstance ().realHitPoint < MonoSingleton<Player>.GetInstance ().maxHitPoint && MonoSingleton<PowerUpManager>.GetInstance ().CanAffordHP () || MonoSingleton<PowerUpManager>.GetInstance ().CanAffordAny ());
		}
	}

	void OnIdle(Spine.TrackEntry trackEntry){
		anim.AnimationState.GetCurrent(0).Complete -= OnIdle;
		anim.AnimationState.SetAnimation(0, "idle", true);
	}

	public void Close(){
		anim.AnimationState.SetAnimation(0, "close", false);
	}

	IEnumerator _GoShop(){
		yield return delay;
		// Runs 0.6 seconds after Tap; the player is braked before ShowShop is dispatched.
		MonoSingleton<Player>.GetInstance ().brake = true;
		Singleton<GameEventSystem>.GetInstance ().DispatchEvent (SystemEventType.ShowShop);
	}

	public void Tap(){
		MonoSingleton<SoundManager>.GetInstance ().PlaySound (SE_onPa, this.gameObject);
		anim.AnimationState.SetAnimation (0, "hit", false);
		anim.AnimationState.GetCurrent (0).Complete += OnIdle;
		if (hinter) {
			hinter.gameObject.SetActive (false);
		}
		StartCoroutine (_GoShop ());
	}
}
