/*
 * A projectile that, once fired, slides in a fixed direction with gravity off, reflects off walls
 * and entities, and explodes after a set number of wall hits. Damage sets its heading and Fire
 * switches on motion. FixedUpdate then casts ahead each physics step to choose between bouncing,
 * exploding or moving. The inBounce timer keeps wall bounces at least 0.2 s apart.
 */
using UnityEngine;
using System.Collections;

public class RocketEntity : AcceptDamageEntity {
	public bool isCircl;
	public bool isFire;
	public float speed;
	public string SE_rocket_hit;
	public string SE_rocket_explode;
	/// <summary>
	/// Wall hits left before exploding; with the default 1, the first wall contact destroys the
	/// rocket.
	/// </summary>
	public int hitTime = 1;
	public float spinSpeed = 1;
	Rigidbody2D body;
	CircleCollider2D col;

	Vector2 direction = Vector2.zero;
	/// <summary>
	/// Seconds until the next wall bounce may count; it is reset to 0.2 on each bounce and counted
	/// down every physics step.
	/// </summary>
	float inBounce = 0.2f;

	void Start(){
		body = GetComponentInChildren<Rigidbody2D> ();
		col = GetComponentInChildren<CircleCollider2D> ();
	}

	public override void Copy(CopyableBase copy){
		base.Copy (copy);
		if(copy){
			RocketEntity re = copy.GetComponent<RocketEntity>();
			if(re){
				hitTime = re.hitTime;
				spinSpeed = re.spinSpeed;
				speed = re.speed;
			}
		}
	}

	void OnCollisionEnter2D(Collision2D collision){
		if(isFire){
			if(collision.gameObject.layer == LayerMask.NameToLayer("Entity") || collision.gameObject.GetComponent<Header>()){
				// The normal runs from the other object to this one, so the rocket turns back away
				// from it.
				Bounce (transform.position - collision.transform.position);
			}
		}
	}

	public void Bounce(Vector2 normal){
		// The reflected vector is turned into an angle and back, then normalized, so direction
		// ends as a unit vector.
		direction = Vector2.Reflect (direction, normal.normalized);
		float degree = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
		direction = new Vector2 (Mathf.Cos (degree * Mathf.Deg2Rad), Mathf.Sin (degree * Mathf.Deg2Rad));
		direction = direction.normalized;
		MonoSingleton<SoundManager> .GetInstance ().PlaySound (SE_rocket_hit, gameObject);
	}

	void FixedUpdate(){
		if (isFire) {
			// Casts a circle 10% wider than the collider and 10% further than one step, so a wall
			// is found just before the rocket reaches it.
			RaycastHit2D hit = Physics2D.CircleCast(body.position + col.offset,  col.radius * 1.1f, direction, Time.deltaTime * speed * 1.1f
				,1 << LayerMask.NameToLayer ("Terrain") | 1 << LayerMask.NameToLayer ("Default")| 1 << LayerMask.NameToLayer ("Wall"));
			if(inBounce < 0 && hit && hit.collider && hit.collider.enabled && !hit.collider.isTrigger){
				--hitTime;
				inBounce = 0.2f;
				if(hitTime <= 0){
					GetComponent<EnemyEntity>().Hurt(999, true);
					MonoSingleton<SoundManager> .GetInstance ().PlaySound (SE_rocket_explode, gameObject);
					Destroy(GetComponentInParent<Creature>().gameObject);
					return;
				}
				Bounce(hit.normal);
			}else if(isCircl && direction != Vector2.zero){
				body.velocity = Vector2.zero;
				body.MovePosition(body.position + direction * speed * Time.fixedDeltaTime);
			}
		}
		inBounce -= Time.deltaTime;
	}

	public void Fire(){
		if (isCircl) {
			isFire = true;
			body.bodyType = RigidbodyType2D.Dynamic;
			body.gravityScale = 0;
			StartCoroutine(_DelayEnemyEnable());
		}
	}

	IEnumerator _DelayEnemyEnable(){
		yield return new WaitForSeconds (0.3f);
		GetComponent<EnemyEntity>().damage = 1;
	}

	public override void Damage (Vector2 _direction, float distance, GameObject from, int damge){
		if (isCircl) {
			// Heading becomes the reverse of the given direction: (1,0) gives (-1,0).
			direction = -_direction.normalized;
			base.Damage (_direction, distance, from, damge);
			MonoSingleton<SoundManager> .GetInstance ().PlaySound (SE_rocket_hit, gameObject);
			Creature creature = GetComponentInParent<Creature>();
			if(creature && creature.GetComponentInChildren<CPC_WayPoint>()){
				creature.GetComponentInChildren<CPC_WayPoint>().StopPath();
			}
		}
	}

}
