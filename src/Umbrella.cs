using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Shapes;

/// <summary>
/// A device be able to open and close. 
/// It can be spawn by UmbrellaSegment.
/// </summary>
public class Umbrella : MonoBehaviour
{
	public GameObject particle;
	public GameObject openState;
	public GameObject closeState;
	/// <summary>
	/// This 1 s wait is shared by every warning from this instance and sets the delay before the
	/// alert starts.
	/// </summary>
	WaitForSeconds waitSeconds = new WaitForSeconds(1);
	public string SE_on_warning = "Play_Umbrella_Alert";
	public string SE_open = "Play_Umbrella_Attack";

	void Awake(){
		if (particle) {
			particle.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Open this Umbrella.
	/// </summary>
	public void Open(){
		if (openState) {
			openState.gameObject.SetActive (true);
		}
		if (closeState) {
			closeState.gameObject.SetActive (false);
		}
		// Opening plays the attack sound but does not stop the warning particle.
		MonoSingleton<SoundManager>.GetInstance ().PlaySound (SE_open, this.gameObject, true);
	}

	/// <summary>
	/// Close this Umbrella.
	/// </summary>
	public void Close(){
		if (openState) {
			openState.gameObject.SetActive (false);
		}
		if (closeState) {
			closeState.gameObject.SetActive (true);
		}
	}

	void PlayParticle(GameObject obj){
		ParticleSystem[] currentPs = obj.GetComponentsInChildren<ParticleSystem> (true);
		if (currentPs != null) {
			for (int i = 0; i < currentPs.Length; i++) {
				// Stopping before Play restarts particles that are still running, so each warning
				// starts from the beginning.
				currentPs [i].Stop (true);
				currentPs [i].Play (true);
			}
		}
	}

	/// <summary>
	/// The alert sound and particle both depend on particle being set; without it the warning does
	/// nothing.
	/// </summary>
	IEnumerator _Warning(){
		yield return waitSeconds;
		if (particle) {
			MonoSingleton<SoundManager>.GetInstance ().PlaySound (SE_on_warning,this.gameObject,true);
			particle.gameObject.SetActive (true);
			PlayParticle (particle);
		}
	}

	/// <summary>
	/// Warning this Umbrella will attack soon.(play alert particle)
	/// </summary>
	public void Warning(){
		StartCoroutine (_Warning ());
	}
}
