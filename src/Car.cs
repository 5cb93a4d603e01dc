/*
 * Lets the player ride a board along a CPC_WayPoint path, with an optional glide to a start pose
 * before the ride begins. MoveToAndSkate starts a timed glide that Update advances each frame.
 * When the glide ends, Update calls Skate, which starts the path and locks the player into
 * skating. Update then calls Stop once the path is no longer playing, which hands control back to
 * the player. The flags inSkate, skated, started and fromMini are shared between these calls and
 * decide which sounds, effects and penalties play. ChangePath moves the ride onto another path so
 * that it starts where the old one ended.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Board the player rides along a CPC_WayPoint: optionally glides the target to a start pose first,
/// then follows the path and restores the player when the path stops playing.
/// </summary>
public class Car : Device
{
    public Transform target;
    public GameObject particle;
    public GameObject normalState;
    public GameObject tapState;
    public CPC_WayPoint path;
    public bool idleEffect = false;
    /// <summary>
    /// True while a ride is running. _Shake loops on it, and Update checks it so that Stop runs
    /// once per ride.
    /// </summary>
    private bool inSkate = false;
    /// <summary>
    /// Set by the first Skate call that has a path and never cleared here, so later Skate calls
    /// only play the ground sound.
    /// </summary>
    private bool skated = false;
    public string SE_start_skate;
    public string SE_end_skate;
    public string SE_lp_skate;
    public string SE_lp_end_skate;
    public bool usePunchEffect = true;

    /// <summary>
    /// Carries the end point of the old path into ChangePath. It is first in the old path parent's
    /// world space, then in the new parent's local space.
    /// </summary>
    private Vector2 last = Vector2.zero;

    bool inMoving = false;
    Vector3 targetPos;
    Quaternion targetRot;
    Vector3 originalPos;
    Counter movingDuration;

    /// <summary>
    /// Cached so the rumble loop does not create a new wait object every 0.2 s.
    /// </summary>
    WaitForSeconds rumbleInterval = new WaitForSeconds(0.2f);

    /// <summary>
    /// Swaps this car's path for a clone of the source car's path and keeps the old selectedCamera
    /// reference. The old path is destroyed immediately, so the clone does not sit next to it under
    /// the same parent.
    /// </summary>
    public override void Copy(CopyableBase copy)
    {
        if(copy)
        {
            Car c = copy.GetComponent<Car>();
            if(c)
            {
                Transform oldCamera = null;

                if(path)
                {
                    oldCamera = path.selectedCamera;
                    DestroyImmediate(path.gameObject);
                }

                if (c.path)
                {
                    path = Instantiate(c.path, transform).GetComponent<CPC_WayPoint>();
                    path.name = c.path.name;
                    path.selectedCamera = oldCamera;
                }
            }
        }
    }

    void Start()
    {
        if (particle)
        {
            particle.gameObject.SetActive(false);
        }

        if (tapState)
        {
            tapState.gameObject.SetActive(false);
        }

        if (normalState)
        {
            normalState.GetComponentInChildren<Animator>().enabled = idleEffect;
        }
    }

	void Update () 
    {
        if (inMoving)
        {
            // The glide is blended in the path's local space and converted to world space. It goes
            // through Rigidbody2D.MovePosition, so the body is moved by physics rather than
            // teleported.
            movingDuration.Tick(Time.deltaTime);
            Vector3 v = Vector3.Lerp(originalPos, targetPos, movingDuration.Percent());
            Vector2 p = path.transform.TransformPoint(v);
            target.GetComponent<Rigidbody2D>().MovePosition(p);
            // The blend starts from the current rotation each frame, not from a fixed start, so
            // the turn eases in ahead of the positional progress.
            target.transform.rotation = Quaternion.Lerp(target.transform.rotation, targetRot, movingDuration.Percent());
            if (movingDuration.IsExpired())
            {
                inMoving = false;
                // started is already true here because MoveToAndSkate set it, so Skate does not
                // replay the start sounds or the punch.
                Skate();
            }
        }

        // Stop fires only after the ride has begun and the path has stopped. Stop clears inSkate,
        // so it is not called again on later frames.
        if (path && skated)
            if(!path.IsPlaying()&& inSkate)
                Stop();
    }

    /// <summary>
    /// Chains rides. The old path's last point is taken to world space, then rebased into the new
    /// path parent's local space and written as the new path's first point. This makes the target
    /// continue from where it ended. If p is null, the old path is stopped and nothing new starts.
    /// </summary>
    public void ChangePath(CPC_WayPoint p)
    {
        if (path)
        {
            path.StopPath();
            last = path.transform.parent.TransformPoint(path.points[path.points.Count - 1].position);
        }
        path = p;
        if (path)
        {
            // Reparents the car under the new path's parent at its local origin, so local
            // coordinates match the rebased point.
            transform.parent = path.transform.parent;
            transform.localPosition = Vector3.zero;
            last = path.transform.parent.InverseTransformPoint(last);
            path.startTime = 0;
            path.selectedCamera = target;
            path.points[0].position = last;
            target.transform.localPosition = path.points[0].position;
            path.Init();
            path.StartPath();
        }
    }

    /// <summary>
    /// Glide duration is distance divided by speed. For example, a distance of 3 at speed 6 gives
    /// 0.5 s. speed must be non-zero for a finite duration.
    /// </summary>
    public void MoveToAndSkate(float speed, Vector3 localPos, Quaternion localRot)
    {
        inMoving = true;
        targetPos = localPos;
        targetRot = localRot;
        originalPos = target.transform.localPosition;
        // Keeping the original z makes the distance and the blend purely planar.
        targetPos.z = originalPos.z;
        Vector2 dir = targetPos - originalPos;
        movingDuration = new Counter(Vector3.Distance(targetPos, originalPos) / speed);
        movingDuration.Clamp();
        MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_start_skate, target.gameObject);
        MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_lp_skate, target.gameObject);
        inSkate = true;
        started = true;
        // Marks this ride as started from the glide. Stop then makes the player angry if the
        // procedure has looped.
        fromMini = true;
        // Faces the board along dir. Atan2 gives the travel angle, and the 90 offset aligns local
        // up with it. For example, dir (1,0) gives angle 0 and z of -90.
        target.transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(dir.y, dir.x) * 57.29578f - 90);
        MonoSingleton<Player>.GetInstance().Disable();
        MonoSingleton<Player>.GetInstance().Skate(true);
    }

    bool started = false;
    bool fromMini = false;

    /// <summary>
    /// Only the first call with a path starts a ride. Start sounds and the punch play only if
    /// MoveToAndSkate did not already play them. Without a path, or after the ride, it plays the
    /// player's ground sound on the locked header instead.
    /// </summary>
    public void Skate()
    {
        if (path && !skated)
        {
            path.selectedCamera = target;
            path.Init();
            path.StartPath();
            inSkate = true;
            if (!started)
            {
                started = true;
                MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_start_skate, path.selectedCamera.gameObject);
                MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_lp_skate, path.selectedCamera.gameObject);
                iTween.PunchScale(target.gameObject, new Vector3(1.1f, 1.1f, 1.1f), 1);
            }

            if (particle)
            {
                particle.gameObject.SetActive(true);
            }
            if (normalState)
            {
                normalState.gameObject.SetActive(true);
                normalState.GetComponentInChildren<Animator>().enabled = true;
            }
            MonoSingleton<Player>.GetInstance().Disable();
            MonoSingleton<Player>.GetInstance().Skate(true);
            skated = true;
            Singleton<AchievementManager>.GetInstance().TriggerEvent(AchievementEvent.SlipOnSkate,gameObject);
            // The rumble repeats until inSkate turns false or Stop stops all coroutines.
            StartCoroutine(_Shake());
        }
        else
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySound(MonoSingleton<Player>.GetInstance().SE_player_ground, MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().gameObject);
        }
    }

    IEnumerator _Shake()
    {
        while (inSkate)
        {
            MonoSingleton<SoundManager>.GetInstance().TriggerLight();
            yield return rumbleInterval;
        }
        yield break;
    }

    /// <summary>
    /// Ends the ride and restores the player. Particles are switched to non-looping, so the current
    /// effects finish instead of being cut off.
    /// </summary>
    public void Stop()
    {
        inSkate = false;
        if (particle)
        {
            foreach(var p in particle.GetComponentsInChildren<ParticleSystem>(true))
            {
                // main is a module accessor, and setting loop through it changes the particle
                // system itself.
                var main = p.main;
                main.loop = false;
            }
        }
        MonoSingleton<Player>.GetInstance().Enable();
        MonoSingleton<Player>.GetInstance().UnRide();
        if (MonoSingleton<ProcedureManager>.GetInstance().looped && fromMini)
        {
            MonoSingleton<Player>.GetInstance().Angry(3);
        }

        MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_end_skate, false, path.selectedCamera.gameObject);
        MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_lp_end_skate,false, path.selectedCamera.gameObject);
        if (path)
        {
           path.StopPath();
        }
        StopAllCoroutines();
        if (tapState)
        {
            tapState.gameObject.SetActive(true);
        }
        if (normalState)
        {
            normalState.gameObject.SetActive(false);
        }
        if(usePunchEffect)
            iTween.PunchScale(target.gameObject, new Vector3(0, 1.1f, 0), 1);
    }
}
