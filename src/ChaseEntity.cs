/*
 * Drives a physics body along a CPC_WayPoint path and turns it into a chaser whenever its Range
 * reports a target. The moved body is the path's selectedCamera when a path child exists,
 * otherwise this object's own Rigidbody2D. FixedUpdate pushes the body toward the closest target
 * and pauses the path, remembering where it stopped. Once the target is gone, Update steers the
 * body back to that spot and resumes the path on arrival. OnChase and OnIdle fire only on the
 * switch between chasing and not chasing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Enemy that follows a CPC_WayPoint, leaves it to chase the closest target in range, and then pushes
/// back to the spot where it left the path before resuming.
/// </summary>
public class ChaseEntity : AIEntity
{
    public float speed = 2f;
    public float chasingSpeed = 10f;
    public float force = 5f;
    public float attackDistance;
    public Range range;
    public bool useBirthEffect = true;
    private Vector3 wakeupPosition = Vector3.zero;
    public List<EventDelegate> OnChase = new List<EventDelegate>();
    public List<EventDelegate> OnIdle = new List<EventDelegate>();

    private Rigidbody2D body;
    private CPC_WayPoint path;
    private Vector3 originalScale = Vector3.one;
    private bool inChasing = false;
    private Vector3 rememberedPosition = Vector3.zero;
    
    public override void Disable()
    {
        
        // Velocity is cleared only on the first disable; pausing the path runs on every call, so
        // the path is stopped and its position remembered.
        if (this.body && !this.disabled)
        {
            this.body.velocity = Vector2.zero;
        }
        this.Chase();
        base.Disable();
    }

    public override void Copy(CopyableBase copy)
    {
        base.Copy(copy);
        if (copy)
        {
            var entity = copy.GetComponent<ChaseEntity>();
            if (entity)
            {
                this.speed = entity.speed;
                this.chasingSpeed = entity.chasingSpeed;
                this.force = entity.force;
                this.range = entity.range;
                this.useBirthEffect = entity.useBirthEffect;

                // The layer is copied only when both objects carry a GameLayerSet.
                if (this.GetComponent<GameLayerSet>() && copy.GetComponent<GameLayerSet>())
                {
                    this.GetComponent<GameLayerSet>().layer = copy.GetComponent<GameLayerSet>().layer;
                }
            }
        }
    }

    public void Activate()
    {
        if (this.path && !this.path.IsPlaying())
        {
            // Starts the path from its configured start time, and only if it is not already
            // playing.
            this.path.PlayPath(this.path.playOnAwakeTime);
        }
    }

    public void Destruct()
    {
        Destroy(this.gameObject);
    }

    void Start()
    {
        this.path = this.GetComponentInChildren<CPC_WayPoint>();

        if (this.path)
        {
            this.body = this.path.selectedCamera.GetComponent<Rigidbody2D>();
        }
        else
        {
            this.body = this.GetComponent<Rigidbody2D>();
        }

        if (this.body)
        {
            this.body.velocity = Vector2.zero;
        }

        // Boss entities skip the spawn sequence. Others have their collider off while they scale
        // up from zero over 0.5 s, so they cannot hit or be hit while appearing.
        if (this.body && this.GetComponentInChildren<Boss>() == null)
        {
            if (this.body.GetComponent<Collider2D>())
            {
                this.body.GetComponent<Collider2D>().enabled = false;
            }

            this.originalScale = this.body.transform.localScale;
            if (this.useBirthEffect)
            {
                this.body.transform.localScale = Vector3.zero;
                iTween.ScaleTo(
                        this.body.gameObject,
                        this.originalScale,
                        0.5f);
            }

            // Runs even without the birth effect, so collision always comes back 0.5 s after
            // Start.
            StartCoroutine(this._DelayEnableCollision());
        }
    }

    private IEnumerator _DelayEnableCollision()
    {
        yield return new WaitForSeconds(0.5f);
        if (this.body && this.body.GetComponent<Collider2D>())
        {
            this.body.GetComponent<Collider2D>().enabled = true;
        }
    }

    void FixedUpdate()
    {
        if (this.range && this.body && !this.disabled)
        {
            var target = this.range.GetClosestTarget();
            if (target)
            {
                var offset = (Vector2)target.transform.position - (Vector2)this.body.transform.position;

                // Inside attackDistance no force is added and the speed decays by 1% per physics
                // step instead, so the chaser settles near the target rather than ramming it.
                if (offset.magnitude >= this.attackDistance)
                {
                    this.body.AddForce(offset.normalized * this.force);
                }
                else
                {
                    this.body.velocity *= 0.99f;
                }
                if (!this.inChasing)
                {
                    EventDelegate.Execute(this.OnChase);
                }

                this.inChasing = true;
                // Called every step while a target exists; it records the path position only while
                // the path is playing, so the first pause point is kept and not replaced by later
                // steps.
                this.Chase();
               
                // Caps the speed after the force is added; for example a velocity of 15 with
                // chasingSpeed 10 is scaled back to length 10 in the same direction.
                if (this.body.velocity.magnitude > this.chasingSpeed)
                {
                    this.body.velocity = this.body.velocity.normalized * this.chasingSpeed;
                }
            }
            else if (this.inChasing)
            {
                this.inChasing = false;
                this.BacktoWork();
                EventDelegate.Execute(this.OnIdle);
            }
        }
    }

    void Update()
    {
        if (!this.disabled)
        {
            this.Check();
        }
    }

    private void Check()
    {
        // Vector3.zero means no position is remembered, so a pause point exactly at the origin is
        // treated as none. A remembered position only exists when a path exists, which makes the
        // path access below valid.
        if (this.rememberedPosition != Vector3.zero && !this.inChasing)
        {
            var offset = (Vector2)(this.rememberedPosition - this.path.selectedCamera.position);
            // Farther than 1 unit, the body is pushed back by force. Within 1 unit, it is pulled
            // 8% of the remaining gap per frame, for example a 0.5 gap becomes 0.46, until it is
            // under 0.1 and the path resumes.
            if (Vector3.Distance(this.rememberedPosition, this.path.selectedCamera.position) < 1.0f)
            {
                this.path.selectedCamera.position += (this.rememberedPosition - this.path.selectedCamera.position) * 0.08f;

                if (Vector3.Distance(this.rememberedPosition, this.path.selectedCamera.position) < 0.1f)
                {
                    this.rememberedPosition = Vector3.zero;
                    this.Rework();
                }
            }
            else
            {
                this.body.AddForce(offset.normalized * this.force);
            }
        }
    }

    private void Chase()
    {
        if (this.path)
        {
            if (this.path.IsPlaying())
            {
                this.rememberedPosition = this.path.selectedCamera.position;
            }
            this.path.PausePath();
        }
    }

    private void BacktoWork()
    {
        if (this.path)
        {
            // Stores the position where the chase ended; nothing else in this class reads it.
            this.wakeupPosition = this.path.selectedCamera.position;
        }
    }

    public override void Enable()
    {
        base.Enable();
    }

    private void Rework()
    {
        if (this.path)
        {
            this.path.ResumePath();
        }
    }

    void OnDestroy()
    {
        if (this.path)
        {
            // Stops the path and drops the listeners so nothing runs on a destroyed entity.
            this.path.StopPath();
        }
        this.OnIdle.Clear();
        this.OnChase.Clear();
    }
}
