/*
 * Drives a slide that decays over a fixed time. Slip or SlipD makes the body dynamic and starts
 * the counter. Update moves and turns the body each frame, with speed falling as the counter runs.
 * SlipEnd stops it when the counter expires or when Hit meets a solid obstacle late enough in the
 * slide. Each slide spends one hit point; the slide that leaves one point and the slide that
 * leaves none fire their own events, and a destroying end raises the player slip-end event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlipEntity : MonoBehaviour {
	Counter slipDuration;
	[HideInInspector]
	public int realHitPoint;
	float realSpeed;
	bool inSlip;
	Rigidbody2D body;
	Vector2 direction;

	public List<EventDelegate> OnBegin = new List<EventDelegate>();
	public List<EventDelegate> OnEnd = new List<EventDelegate>();
	public List<EventDelegate> OnDestruct = new List<EventDelegate>();
	public List<EventDelegate> OnLast = new List<EventDelegate>();
	public string SE_on_sticked;
	public string SE_start_highSpeed;
	public string SE_end_highSpeed;

	public float time = 1;
	public float speed = 1;
	public int hitPoint = 9999;
	public bool destructOnEnd;
	public GameObject particle;
	public GameObject hint;
	public float detectTimeRatio = 0.5f;
	Rigidbody2D header;
	/// <summary>
	/// degree is the target rotation and current the rotation when the slide began.
	/// </summary>
	float degree;
	float current;

	void Awake(){
		slipDuration = new Counter(time);
		slipDuration.Clamp();
		body = GetComponent<Rigidbody2D>();
		realHitPoint = hitPoint;
		if(particle){
			particle.gameObject.SetActive(false);
		}
		if(hint){
			hint.gameObject.SetActive(false);
		}
	}

	void Start(){
		if (transform.parent) {
			// The parent's rotation is handed to the body and the parent is zeroed, so the body's
			// rotation alone sets the facing.
			body.transform.localEulerAngles = transform.parent.localEulerAngles;
			transform.parent.localEulerAngles = Vector3.zero;
		}
	}

	void OnDestroy(){
		OnEnd.Clear();
		OnBegin.Clear();
	}

	public void Hit(GameObject collision ){
		if(collision.layer == LayerMask.NameToLayer("Terrain") 
			|| collision.layer == LayerMask.NameToLayer("Default")
			|| collision.layer == LayerMask.NameToLayer("Decorate") 
			|| collision.layer == LayerMask.NameToLayer("Entity") 
			|| collision.layer == LayerMask.NameToLayer("Grass")){
			// Obstacles that carry a SlipEntity never stop the slide, and nothing stops it before
			// Percent() reaches detectTimeRatio.
			if(inSlip && collision.GetComponentInChildren<SlipEntity>() == null && slipDuration.Percent() >= detectTimeRatio){
				SlipEnd();
			}
		}
	}

	void OnTriggerEnter2D(Collider2D other){
		if (!other.enabled) {
			return;
		}
		if(!other.isTrigger){
			Hit(other.gameObject);
		}
	}

	void OnCollisionEnter2D(Collision2D collision){
		if (!collision.collider.isTrigger) {
			Hit(collision.gameObject);
		}
	}

	void SlipEnd(){
		inSlip = false;
		if(OnEnd != null){
			EventDelegate.Execute(OnEnd);
		}
		if(particle != null){
			particle.gameObject.SetActive(false);
			MonoSingleton<TimeManager>.GetInstance().Slow(false);
		}
		if(body != null){
			body.bodyType = RigidbodyType2D.Kinematic;
			body.velocity = Vector2.zero;
			body.angularVelocity = 0;
		}
		if(GetComponent<Collider2D>() && GetComponent<Collider2D>().enabled){
			if(realHitPoint == 1){
				EventDelegate.Execute(OnLast);
			}
			if(realHitPoint == 0){
				EventDelegate.Execute(OnDestruct);
				// A destroying end first detaches this sticker from both heads, then re-locks the
				// player and raises Player_Slip_End, which ScrollingEntity listens for.
				if(destructOnEnd){
					if(GetComponent<Sticker>()){
						MonoSingleton<Player>.GetInstance().GetUnLockedHeader<Header>().RemoveInteractiveOn(GetComponent<Sticker>());
						MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().RemoveInteractiveOn(GetComponent<Sticker>());
					}
					Destroy(gameObject);
					MonoSingleton<Player>.GetInstance().Lock(MonoSingleton<Player>.GetInstance().GetLockedHeader<Rigidbody2D>());
					Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.Player_Slip_End);
				}
			}
		}
	}

	void Update(){
		if(inSlip){
			// Speed falls linearly with Percent(): speed 1 at Percent 0.25 moves the body 0.75
			// units this frame.
			realSpeed = speed * (1 - slipDuration.Percent());
			body.MovePosition(body.position + direction * realSpeed);
			// Rotation only gets halfway: with current 0 and degree 90 it reaches 45 at Percent 1.
			body.MoveRotation(Mathf.Lerp(current, degree, slipDuration.Percent() * 0.5f));
			slipDuration.Tick(Time.deltaTime);
			if(particle != null && particle.gameObject.activeInHierarchy){
				if(header == MonoSingleton<Player>.GetInstance().GetLockedHeader<Rigidbody2D>()){
					Vector3 pos = MonoSingleton<Player>.GetInstance().GetHeaderDirection ().normalized * 0.5f;
					float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
					if(particle){
						// The trail sits 0.5 units behind the head, against its facing, and 2
						// units lower on z.
						particle.transform.position = new Vector3(header.position.x - pos.x , header.position.y - pos.y, header.transform.position.z - 2);
						particle.transform.localEulerAngles = new Vector3(0, 0, angle);
					}
				}else{
					// Once the player locks another head, the trail is dropped and slow motion
					// ends.
					particle.gameObject.SetActive(false);
					header = null;
					MonoSingleton<TimeManager>.GetInstance().Slow(false);
				}
			}
			if(slipDuration.IsExpired()){
				SlipEnd();
			}
		}
	}

	public void SlipD(Vector3 dir){
		if(slipDuration == null){
			slipDuration = new Counter(time);
			slipDuration.Clamp();
		}
		inSlip = true;
		realSpeed = speed;
		direction = dir;
		if(body != null){
			body.bodyType = RigidbodyType2D.Dynamic;
			body.gravityScale = 0;
			// This angle points local up along direction: right (0°) gives 270 and up (90°) gives
			// 0.
			degree = (Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 270 + 360) % 360;
			current = (body.transform.localEulerAngles.z + 360) % 360;
		}
		MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_on_sticked, gameObject);
		slipDuration.Reset();
		if(OnBegin != null){
			EventDelegate.Execute(OnBegin);
		}
		if(particle != null){
			// The tutorial runs while tutorialOnSlip is below 2 and loopMode is 0, and each run
			// adds one to tutorialOnSlip.
			if(Singleton<GameStatus>.GetInstance().tutorialOnSlip < 2 && Singleton<GameStatus>.GetInstance().loopMode == 0){
				header = MonoSingleton<Player> .GetInstance ().GetUnLockedHeader<Rigidbody2D> ();
				particle.gameObject.SetActive(true);
				if(hint){
					hint.gameObject.SetActive(true);
					hint.gameObject.transform.position = transform.position;
				}
				float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
				if(particle){
					particle.transform.localEulerAngles = new Vector3(0, 0, angle);
				}
				MonoSingleton<Player>.GetInstance().Disable();
				Singleton<GameStatus>.GetInstance().tutorialOnSlip ++;
				MonoSingleton<TimeManager>.GetInstance().VerySlow(true);
				StartCoroutine(_SlipTimeEnd());
			}else{
				MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_start_highSpeed, gameObject);
			}
		}else{
			MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_start_highSpeed, gameObject);
		}
		// The decrement comes after the events, so OnBegin handlers still see the old count.
		realHitPoint --;
	}

	IEnumerator _SlipTimeEnd(){
		int cnt = 0;
		// Waits 75 rendered frames, not a fixed time, before handing control back and playing the
		// high-speed sound.
		while(cnt < 75){
			yield return new WaitForEndOfFrame();
			++cnt;
		}
		MonoSingleton<Player>.GetInstance().Enable();
		MonoSingleton<TimeManager>.GetInstance().Slow(false);
		if(hint){
			hint.gameObject.SetActive(false);
		}
		if(particle){
			particle.gameObject.SetActive(false);
		}
		MonoSingleton<SoundManager> .GetInstance ().PlaySound (SE_start_highSpeed , gameObject);
	}

	public void Slip(){
		// Slip refuses a used-up entity; SlipD itself does no such check.
		if(realHitPoint <= 0){
			return;
		}
		SlipD(MonoSingleton<Player>.GetInstance().GetHeaderDirection ().normalized);
	}

	public void UnSlip(){
		// UnSlip only plays the end sound; it does not stop a slide.
		MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_end_highSpeed, gameObject);
	}
}
