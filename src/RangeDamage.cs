/*
 * An expanding circular damage area. Activate turns on the CircleCollider2D and grows its radius
 * linearly from startRadius to endRadius over durationTime, scaling an optional hint along with it
 * and showing the particle. When the clamped counter expires, everything is switched off, and the
 * object is destroyed when excuteOnce is set. Each target is hit at most once per activation,
 * tracked in `effected`. Every enabled AcceptDamageEntity on a matching layer takes damage, a
 * Header also hurts the Player, and the OnHit and OnHitAny callbacks fire.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class RangeDamage : CopyableBase
{
	CircleCollider2D circle;
	public GameObject particle;
	public LayerMask interactiveLayer;
	public bool excuteOnce;
	public List<EventDelegate> OnHit = new List<EventDelegate>();
	public List<EventDelegate> OnHitAny = new List<EventDelegate>();
	
	public float startRadius = 1;
	public float endRadius = 2;
	public float durationTime = 1;
	public int damage = 1;
	[HideInInspector]
	public List<GameObject> effected = new List<GameObject>();
	public GameObject hint;
	public float hintStartScale = 0.2f;
	public float hintEndScale = 1;
	Counter duration;
	bool activated;
	public override void Copy(CopyableBase copy)
	{
		base.Copy(copy);
		if(copy)
		{
			var rangeDamage = copy.GetComponent<RangeDamage>();
			if(rangeDamage)
			{
				interactiveLayer = rangeDamage.interactiveLayer;
				durationTime = rangeDamage.durationTime;
				startRadius = rangeDamage.startRadius;
				endRadius = rangeDamage.endRadius;
				excuteOnce = rangeDamage.excuteOnce;
				hintStartScale = rangeDamage.hintStartScale;
				hintEndScale = rangeDamage.hintEndScale;
				
				var circle = GetComponent<CircleCollider2D>();
				var copyCircle = rangeDamage.GetComponent<CircleCollider2D>();
				if(circle && copyCircle)
					circle.radius = copyCircle.radius;
			}
		}
	}
	
	void Awake()
	{
		circle = GetComponent<CircleCollider2D>();
		// Built with durationTime as it is at Awake; Activate reloads the length, so later changes
		// to durationTime still apply.
		duration = new Counter(durationTime);
		duration.Clamp();
		// The collider stays off until Activate, so nothing is hit before then.
		circle.enabled = false;
		if(particle)
			particle.gameObject.SetActive(false);
		PlayParticle(false);
		if(hint)
			hint.gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		effected.Clear();
		effected = null;
		
		particle = null;
		
		OnHit.Clear();
		OnHit = null;
		
		OnHitAny.Clear();
		OnHitAny = null;
		
		hint = null;
	}
	
	void Update()
	{
		if(activated)
		{
			duration.Tick(Time.deltaTime);
			if(duration.IsExpired())
			{
				activated = false;
				circle.enabled = false;
				PlayParticle(false);
				if(hint)
					hint.gameObject.SetActive(false);
				
				if(excuteOnce)
					Destroy(gameObject);
			}
			// Example: start 1, end 2, duration 1 gives radius 1.5 after 0.5 s; this also runs on
			// the expiry frame, leaving the radius at endRadius.
			circle.radius = startRadius + (endRadius - startRadius) * duration.Percent();
			if(hint)
			{
				var scale = hintStartScale + (hintEndScale - hintStartScale) * duration.Percent();
				hint.transform.localScale = new Vector3(scale, scale, 1);
			}
		}
	}
	void PlayParticle(bool play)
	{
		if(particle)
			particle.gameObject.SetActive(play);
	}
	
	void OnTriggerEnter2D(Collider2D collider)
	{
		var rigidbody = collider.GetComponentInParent<Rigidbody2D>();
		// Tests the collider layer's bit in the mask; layer 8 checks bit 1 << 8 = 256.
		if(rigidbody && (interactiveLayer & (1 << collider.gameObject.layer)) != 0)
		{
			// Solid colliders always count; trigger colliders count only when they carry a
			// ProjectileEntity.
			var canDamage = (collider.isTrigger == false);
			if (!canDamage)
				canDamage = collider.isTrigger && collider.GetComponent<ProjectileEntity>();
			var creature = rigidbody.GetComponentInParent<Creature>();
			// Keying on the creature root means a creature with several colliders is damaged once.
			var target = creature == null ? rigidbody.gameObject : creature.gameObject;
			if(!effected.Contains(target) && canDamage)
			{
				effected.Add(target);
				var executed = false;
				
				AcceptDamageEntity[] bodyParts;
				if(creature)
					bodyParts = creature.GetComponentsInChildren<AcceptDamageEntity>();
				else
					bodyParts = rigidbody.GetComponentsInChildren<AcceptDamageEntity>();
				
				if(bodyParts != null)
				{
					// Points from the target's rigidbody toward this area's centre; its length is
					// passed as the distance.
					var direction = transform.position - rigidbody.transform.position;
					for(int i = 0; i < bodyParts.Length; i++)
					{
						if(bodyParts[i].enabled && (interactiveLayer & (1 << bodyParts[i].gameObject.layer)) != 0)
						{
							executed = (executed == false) ? true : executed;
							bodyParts[i].Damage(direction, direction.magnitude, gameObject, damage);
						}
					}
				}
				
				// The Player is hurt whenever a Header is touched, whether or not any part took
				// damage.
				if(collider.GetComponentInParent<Header>())
				{
					MonoSingleton<Player>.GetInstance().Hurt(1, collider.GetComponentInParent<Header>(), collider.transform.position - transform.position, gameObject);
				}
				
				// OnHit needs a creature target, while OnHitAny fires for any damaged target.
				if(executed && creature != null && OnHit.Count > 0)
					EventDelegate.Execute(OnHit);
				if(executed && OnHitAny.Count > 0)
					EventDelegate.Execute(OnHitAny);
			}
		}
	}
	
	public void Activate()
	{
		// Calls made before Awake has built the counter do nothing.
		if(duration != null)
		{
			duration.Reset(durationTime);
			activated = true;
			circle.enabled = true;
			circle.radius = startRadius;
			PlayParticle(true);
			// Clearing the list lets targets from the previous activation be hit again.
			effected.Clear();
			
			if(hint)
				hint.gameObject.SetActive(true);
		}
	}
}
