/*
 * Turns a device into something that is knocked away and broken when hit while the player is in
 * the hit-dead state. Damage is forwarded to RepulseEntity with a lethal amount, OnTriggered
 * fires, and any parent SpinDoor or DangerDoor is broken. The object is then moved to a
 * terrain-only layer. Creatures may also be spun. Other devices lose their Platform and path
 * motion and play a sound. Update drives the repulse motion every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeviceRepulseEntity : RepulseEntity
{
    public List<EventDelegate> OnTriggered = new List<EventDelegate>();
    public GameObject particle;

    private bool destruct = false;
    private Rigidbody2D body;

    void Start()
    {
        base.Init();

        this.body = this.GetComponent<Rigidbody2D>();
    }

    IEnumerator _DoDestruct()
    {
        yield return new WaitForSeconds(1.0f);
        base.DoDestruct();
    }

    public override void DoDestruct()
    {
        if (!this.destruct)
        {
            // The particle is spawned only on the first destruct call; base.DoDestruct still runs
            // on every call.
            this.destruct = true;

            if (this.particle)
            {
                var clone = Instantiate(this.particle, ProcedureSegment.GetSegmentRoot(this.transform));
                clone.transform.position = this.transform.position;
                clone.transform.localScale = Vector3.one;
            }
        }
        base.DoDestruct();
    }

    public override void Damage(Vector2 direction, float distance, GameObject from, int damage)
    {
        // Hits outside the hit-dead state are ignored entirely.
        if (MonoSingleton<Player>.GetInstance().IsInHitDead())
        {   
            // The incoming damage is replaced by 1000, so the hit always counts as lethal.
            base.Damage(direction, distance, from, 1000);
            EventDelegate.Execute(this.OnTriggered);
           

            var angle = Mathf.Atan2(this.body.velocity.y, this.body.velocity.x) * 180.0f / Mathf.PI - 90.0f;

            if (this.GetComponentInParent<SpinDoor>())
            {

                this.GetComponentInParent<SpinDoor>().Break();
            }


            if (this.GetComponentInParent<DangerDoor>())
            {
                this.GetComponentInParent<DangerDoor>().Break();
            }

            if (this.GetComponentInParent<Creature>())
            {
                // Rotation stays locked only when no Platform, SpinDoor, DangerDoor or
                // DamageDevice is above this object.
                this.body.freezeRotation = this.GetComponentInParent<Platform>() == null && this.GetComponentInParent<SpinDoor>() == null && this.GetComponentInParent<DangerDoor>() == null && this.GetComponentInParent<DamageDevice>() == null;

                if (this.gameObject.layer != LayerMask.NameToLayer("OnlyPlayer"))
                {
                    this.gameObject.layer = LayerMask.NameToLayer("OnlyTerrain");
                }

                if (!this.body.freezeRotation)
                {
                    // The spin weight falls linearly with distance: 5 gives 0, and 2.5 gives 0.5.
                    // With direction (0,1) (90°) and weight 0.5, the angular velocity is 90 × 0.5
                    // × 2 = 90.
                    var weight = (5 - distance) / 5;
                    this.body.angularVelocity = Mathf.Atan2(direction.y, direction.x) * 180 / Mathf.PI * weight * 2;
                }
            }
            else
            {
                if (this.GetComponent<Platform>())
                {
                    this.GetComponent<Platform>().enabled = false;
                }
                if (this.GetComponentInParent<PathMoveEntity>())
                {
                    this.GetComponentInParent<PathMoveEntity>().Pause();
                }

                // The layer is changed on the collider's object, so the device then collides only
                // with terrain.
                this.body.GetComponent<Collider2D>().gameObject.layer = LayerMask.NameToLayer("OnlyTerrain");

                MonoSingleton<SoundManager>.GetInstance().PlaySound("Play_PA_Enemy_Undead", false, this.body.gameObject);
            }
        }
    }

    void Update()
    {
        this.UpdateRepulse();
    }
}
