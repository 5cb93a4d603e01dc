/*
 * Plays a sequence of camera steps, each easing the orthographic size and CameraManager's aim
 * offset over its duration, and can ease back to the state captured on activation. Only one
 * control is active at a time through the static activatedCtrl; activating another stops the
 * current one and releases its player lock. Update drives both the step sequence and the recovery,
 * each reading progress from a Counter. Step sizes are relative to the size captured at
 * activation.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraControl : MonoBehaviour
{

    public bool recoverAfterProcedural;
    public List<CameraProperty> procedural = new List<CameraProperty>();
    public float recoverTime = 2.0f;

    public bool effectOffset = true;
    public bool effectSize = true;
	public bool lockPlayer = false;

    private Counter duration;
    private bool actived; //Activated;

    private bool recover;
    private int index;

    private float sizeFrom = 0;
    private float sizeTo = 0;

    private Vector3 offsetFrom = Vector3.zero;
    private Vector3 offsetTo = Vector3.zero;

    /// <summary>
    /// Shared across all instances; cleared by OnDestroy, by finished sequences and by finished
    /// recovery.
    /// </summary>
    static public CameraControl activatedCtrl = null;

    /// <summary>
    /// Snapshot of the aim offset at activation; with recoverAfterProcedural it is appended as the
    /// final step.
    /// </summary>
    private CameraProperty originalProperty;
    private Counter recoverDuration;

    /// <summary>
    /// Camera size captured at Activate; every step's size is added to it.
    /// </summary>
    private float basedSize = 11;

    public void OnDestroy()
    {
        if (activatedCtrl == this)
        {
            activatedCtrl = null;
        }
    }

    public void Activate()
	{
		// Activation is ignored while the procedure is looped and the skate mini-game runs.
		if (MonoSingleton<ProcedureManager>.GetInstance () != null && MonoSingleton<ProcedureManager>.GetInstance ().looped && MonoSingleton<MiniGameManager>.GetInstance ().IsInSkate ()) {
			return;
		}

        if (actived == false)
        {
            actived = true;

            recoverDuration = new Counter(recoverTime);

            // Removing the previous snapshot first keeps repeated activations from stacking extra
            // return steps in the list.
            procedural.Remove(originalProperty);

			// A nonzero target offset is preferred over the current aim offset as the point to
			// return to.
			Vector2 origin = MonoSingleton<CameraManager>.GetInstance ().targetOffset != Vector2.zero ? MonoSingleton<CameraManager>.GetInstance ().targetOffset : MonoSingleton<CameraManager>.GetInstance ().aimOffset;
			originalProperty = new CameraProperty(recoverTime, 0f, origin);

            if(recoverAfterProcedural)
            {
                procedural.Add(originalProperty);
            }

            basedSize = Camera.main.orthographicSize;

			if (CameraControl.activatedCtrl != null)
            {
				CameraControl.activatedCtrl.Stop();
				if (CameraControl.activatedCtrl.lockPlayer) {
					MonoSingleton<CameraManager>.GetInstance ().Release ();
				}
            }

            CameraControl.activatedCtrl = this;

			if (lockPlayer) {
				MonoSingleton<CameraManager> .GetInstance ().Lock ();
			}

            GetProperty();
        }
    }

    public void Recover()
    {
		if (activatedCtrl != this && activatedCtrl) {
			activatedCtrl.Stop ();
		}

        Debug.Log("Camera Control Recover");

        // Recovery needs a prior Activate, since that creates recoverDuration and
        // originalProperty, and it is not restarted while already running.
        if (recover == false && recoverDuration != null && originalProperty !=null)
        {
            index = 0;
            actived = false;
            recover = true;

            sizeFrom = Camera.main.orthographicSize;
            sizeTo = basedSize;

            offsetFrom = MonoSingleton<CameraManager>.GetInstance().aimOffset;
            // Recovery eases from the current size and offset back to basedSize and the snapshot
            // offset.
            offsetTo = originalProperty.offset;

            recoverDuration.Reset();
            recoverDuration.Clamp();

            CameraControl.activatedCtrl = this;

			if (lockPlayer) {
				MonoSingleton<CameraManager> .GetInstance ().Release ();
			}
        }
    }

    private void GetProperty()
    {
        if (HasProperty())
        {
            duration = new Counter(procedural[index].duration);
            duration.Clamp();

            if (index == 0)
            {
                sizeFrom = Camera.main.orthographicSize;
            }
            else
            {
                // Later steps start from the previous step's target rather than the live size.
                // Example: basedSize 11 and step sizes 2 then -1 ease to 13, then from 13 to 10.
                sizeFrom = procedural[index - 1].size + basedSize;
            }

            sizeTo = procedural[index].size + basedSize;

            offsetFrom = MonoSingleton<CameraManager>.GetInstance().aimOffset;

            Vector2 headerCenter = MonoSingleton<Player>.GetInstance().GetHeaderCenterPosition();

            // With a look-at target, the offset is the target's position minus the player's head
            // center, so the camera aims at it.
            offsetTo = procedural[index].lookAtTarget == null ? procedural[index].offset : new Vector3(procedural[index].lookAtTarget.transform.position.x - headerCenter.x, procedural[index].lookAtTarget.transform.position.y - headerCenter.y);

            index++;

            // When the appended return step starts, this control gives up activatedCtrl, though
            // Update keeps playing the step.
            if (recoverAfterProcedural && index == procedural.Count)
            {
                MonoSingleton<CameraManager>.GetInstance().UpdateCenter();
                if(activatedCtrl == this)
                {
                    activatedCtrl = null;
                }
            }
        }
        else
        {
            // Running out of steps ends the sequence and releases any player lock.
            actived = false;
            index = 0;

            if (activatedCtrl == this)
            {
                activatedCtrl = null;
            }

			if (lockPlayer) {
				MonoSingleton<CameraManager> .GetInstance ().Release ();
			}
        }
    }

    private bool HasProperty()
    {
        return (index < procedural.Count);
    }

	void Update()
	{
        if (actived && duration != null)
        {
            duration.Tick(Time.deltaTime);

            if (effectSize)
            {
                // Size follows a linear blend of the two ends by the counter's Percent.
                Camera.main.orthographicSize = sizeFrom + (sizeTo - sizeFrom) * duration.Percent();
            }

            if (effectOffset)
            {
                MonoSingleton<CameraManager>.GetInstance().aimOffset = Vector3.Lerp(offsetFrom, offsetTo, duration.Percent());
            }

            // An expired step loads the next one, or ends the sequence when none remain.
            if (duration.IsExpired())
            {
                GetProperty();
            }
        }

        if (recover && originalProperty !=null)
        {
            recoverDuration.Tick(Time.deltaTime);

            if (effectSize)
            {
                Camera.main.orthographicSize = sizeFrom + (sizeTo - sizeFrom) * recoverDuration.Percent();
            }

            if (effectOffset)
            {
                MonoSingleton<CameraManager>.GetInstance().aimOffset = Vector3.Lerp(offsetFrom, offsetTo, recoverDuration.Percent());
            }

            if (recoverDuration.IsExpired())
            {
                recover = false;
                CameraControl.activatedCtrl = null;
            }
        }
	}

    private void Stop()
    {
        actived = false;
        recover = false;
    }

    private void Start()
    {
        actived = false;
    }

    void OnDrawGizmos()
    {
    }
    void OnDrawGizmosSelected()
    {
    }
}
