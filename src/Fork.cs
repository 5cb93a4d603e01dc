/*
 * Drives a fork's warning and attack effects. Shiny hides the particle, starts the shine effect
 * and runs _Warning, which waits a second, plays the shake sound, waits again, and then calls
 * Light to restart the particle. UnShiny stops the shine and calls Attack for the attack sound.
 * Shiny and Attack do nothing while the current segment has a checkPointerLoader.
 */
using UnityEngine;
using System.Collections;

public class Fork : MonoBehaviour {
	public string SE_shake;
	public string SE_attack;

	public GameObject particle;

	private float defaultSpeed = 1.0f;

    private WaitForSeconds delay = new WaitForSeconds(1);

	public void Start() {
		if (gameObject.GetComponent<_2dxFX_Shiny_Reflect>()) {
			// When a shine effect is present, Shiny later uses 1.5 as its animation speed; here
			// the effect starts stopped.
			defaultSpeed = 1.5f;
			gameObject.GetComponent<_2dxFX_Shiny_Reflect>().ShinyLightCurveTime = 0.0f;
			gameObject.GetComponent<_2dxFX_Shiny_Reflect>().AnimationSpeedReduction = 0.0f;
		}
		if (particle) {
			particle.gameObject.SetActive(true);
		}
	}

	public void Attack() {
		if (MonoSingleton<ProcedureManager>.GetInstance() &&
		    MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment() &&
		    MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment().checkPointerLoader != null) {
			return;
		}

		MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_attack, gameObject, true);
	}

	public IEnumerator _Warning() {
        yield return delay;
		MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_shake, gameObject, true);
        yield return delay;

        Light();
    }

    public void Light() {
        if (particle) {
			particle.gameObject.SetActive(true);
			PlayParticle(particle);
		}
    }

	public void UnShiny() {
		if (gameObject.GetComponent<_2dxFX_Shiny_Reflect>()) {
			gameObject.GetComponent<_2dxFX_Shiny_Reflect>().ShinyLightCurveTime = 0.0f;
			gameObject.GetComponent<_2dxFX_Shiny_Reflect>().AnimationSpeedReduction = 0.0f;
		}

		Attack();
    }

	private void PlayParticle(GameObject obj) {
		// Includes inactive children; calling Stop and then Play restarts every system from the
		// beginning.
		var ps = obj.GetComponentsInChildren<ParticleSystem>(true);
		if (ps != null) {
			for (int i = 0; i < ps.Length; i ++) {
				ps[i].Stop(true);
				ps[i].Play(true);
			}
		}
	}

	public void Shiny() {
		if (MonoSingleton<ProcedureManager>.GetInstance() &&
		    MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment() &&
		    MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment().checkPointerLoader != null) {
			return;
		}

		if (Panel<LoadingPanel>.GetInstance().gameObject.activeInHierarchy) {
			return;
		}

		if (particle) {
			particle.gameObject.SetActive(false);
		}

		if (gameObject.GetComponent<_2dxFX_Shiny_Reflect>()) {
			gameObject.GetComponent<_2dxFX_Shiny_Reflect>().ShinyLightCurveTime = 0.0f;
			gameObject.GetComponent<_2dxFX_Shiny_Reflect>().AnimationSpeedReduction = defaultSpeed;
		}

        // Coroutines can't start on an inactive object, so the warning is skipped there.
        if (gameObject.activeInHierarchy) {
			StartCoroutine(_Warning());
		}
	}
}
