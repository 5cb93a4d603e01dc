/*
 * Moves an enemy along a waypoint path held as a child object; the path steers the body object, or
 * this transform when no body is set. Awake finds a child path when none is assigned, Start grows
 * the body in and holds back its collider, and Activate starts playback. Disable pauses the path
 * and records its target's position. Enable shifts the path by however far the target moved
 * meanwhile and resumes it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Enemy whose movement is driven by a child CPC_WayPoint; the path moves the body (or this transform)
/// as its target.
/// </summary>
public class FlyingEntity : AIEntity
{
    public CPC_WayPoint path;
    public GameObject body;
    /// <summary>
    /// Target position taken at the first Disable; Enable measures the drift from it.
    /// </summary>
    Vector3 rememberedPosition = Vector3.zero;
    Vector3 wakeupPosition = Vector3.zero;
    Vector3 originalScale = Vector3.one;

    public bool randomBegin = true;

    public void Destruct()
    {
        Destroy(this.gameObject);
    }

    public override void Copy(CopyableBase copy)
    {
        base.Copy(copy);

        if (copy)
        {
            FlyingEntity f = copy.GetComponent<FlyingEntity>();
            if (f)
            {
                // The old path is destroyed at once rather than at end of frame, so only the
                // cloned path stays under this transform.
                if (path)
                {
                    DestroyImmediate(path.gameObject);
                }

                if (f.path)
                {
                    path = Instantiate<CPC_WayPoint>(f.path, this.transform).GetComponent<CPC_WayPoint>();
                    path.name = f.path.name;
                    path.selectedCamera = body == null ? this.transform : body.transform;
                    randomBegin = f.randomBegin; 
                }
            }
        }
    }

    void Awake()
    {
        if (path == null)
        {
            path = gameObject.GetComponentInChildren<CPC_WayPoint>();

            if (path != null && randomBegin)
            {
                // Staggers entities that share a path so they don't fly in step: with
                // playOnAwakeTime 4, the start lands anywhere from 0 to 4. Only a path found here
                // is randomised, not one assigned beforehand.
                path.startTime = Random.Range(0f, path.playOnAwakeTime);
            }
        }
    }

    void Start()
    {
        if (body)
        {
            if (body.GetComponent<Collider2D>())
            {
                body.GetComponent<Collider2D>().enabled = false;
            }
            originalScale = body.transform.localScale;
            // The collider stays off for the 0.5 s the body takes to grow from zero, so it can't
            // touch anything while still scaling up.
            body.transform.localScale = Vector3.zero;
            iTween.ScaleTo(body.gameObject, originalScale, 0.5f);
            StartCoroutine(_DelayEnableCollision());
        }
    }
    IEnumerator _DelayEnableCollision()
    {
        yield return new WaitForSeconds(0.5f);
        if (body && body.GetComponent<Collider2D>())
        {
            body.GetComponent<Collider2D>().enabled = true;
        }
    }
    public void Activate()
    {
        if (path && !path.IsPlaying())
            path.PlayPath(path.playOnAwakeTime);
    }
    public override void Disable()
    {
        if (path)
        {
            path.PausePath();
            // Only the first Disable records the position; a repeated call while already disabled
            // keeps the earlier value.
            if (!disabled)
            {
                rememberedPosition = path.GetTarget().position;
            }
        }
        base.Disable();
    }
    public override void Enable()
    {
        if (disabled)
        {
            if (path)
            {
                wakeupPosition = path.selectedCamera.position;
                // Example: remembered (2, 3, 0) and now (5, 3, 1) give offset (3, 0, 0) with z
                // dropped, so the path carries on from the current spot instead of pulling the
                // target back.
                Vector3 offset = wakeupPosition - rememberedPosition;
                offset.z = 0;
                path.offset += offset;

                if (this.GetComponent<Rigidbody2D>())
                {
                    this.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                }
                Rework();
            }
        }
        base.Enable();
    }
    void Rework()
    {
        if (path)
            path.ResumePath();
    }
    void OnDestroy()
    {
        if (path)
            path.StopPath();
    }
}
