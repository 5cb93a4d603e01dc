/*
 * Pushes things inside a Range away from a base point, either every frame when constant or
 * whenever Activate is called. For the player's locked Header it spawns a sticker prefab, hands
 * its Sticker to that Header, locks the player and starts a slip away from the base. Other
 * rigidbodies get a single impulse. Two lists remember what has already been affected, so each
 * push happens once per stay. Enable, Disable and StopParticle switch the wind, its particle and
 * its sound on and off.
 */
using UnityEngine;
using System.Collections.Generic;
using Shapes;

public class Wind : MonoBehaviour
{
    public float limitDegree = 90;
	public GameObject particle;
	public GameObject sticker;
	public Range range;
	public float force = 7;
	/// <summary>
	/// If constant is on ,wind will activate all the time ,else means they need to detect the object manually.
	/// </summary>
	public bool constant;
	/// <summary>
	/// Give a direction force from this point
	/// </summary>
	public Vector2 limitAxis = Vector2.zero;
	public bool disabled;
	/// <summary>
	/// The particle's own loop setting, read in Awake; StopParticle clears looping and PlayParticle
	/// restores it only when this was set.
	/// </summary>
	bool particleLoop;
	public GameObject basedObj;
	List<Rigidbody2D> effected = new List<Rigidbody2D>();
	/// <summary>
	/// Non-player bodies already pushed; only Disable and OnDestroy clear it, so each body is
	/// pushed once until then.
	/// </summary>
	List<Rigidbody2D> enemyEffected = new List<Rigidbody2D>();
	Windmill windParent;
	Collider2D last;
	/// <summary>
	/// True while the open sound plays with the wind on screen, so Update plays the close sound
	/// once when the wind leaves the view.
	/// </summary>
	bool inView;
	public string SE_open_wind = "Play_Umbrella_Open";
	public string SE_close_wind;

	void OnDestroy(){
		MonoSingleton<SoundManager>.GetInstance ().PlaySound (SE_close_wind, false,this.gameObject);
		inView = false;
		enemyEffected.Clear ();
		effected.Clear ();
	}

	void Update()
	{
		if (inView) {
			if (!MonoSingleton<CameraManager>.GetInstance ().IsPositionInViewPort (transform.position)) {
				inView = false;
				MonoSingleton<SoundManager>.GetInstance ().PlaySound (SE_close_wind,this.gameObject);
			}
		}
		if (constant && !disabled) {
			Activate ();
		}
	}

	void Awake()
	{
		windParent = transform.parent.GetComponentInChildren<Windmill>();
		if(basedObj == null){
			basedObj = this.gameObject;
		}
		if (particle) {
			particle.gameObject.SetActive (false);
			particleLoop = particle.GetComponent<ParticleSystem> ().main.loop;
		}
	}

	/// <summary>
	/// Stops the wind particle if needed
	/// </summary>
	public void StopParticle(){
		if (particle && particleLoop) {
			MonoSingleton<SoundManager>.GetInstance ().PlaySound (SE_close_wind, false,this.gameObject);
			inView = false;
			ParticleSystem[] currentPs = particle.GetComponentsInChildren<ParticleSystem> (true);
			if (currentPs != null  && particleLoop) {
				for (int i = 0; i < currentPs.Length; i++) {
					var main = currentPs[i].main;
					// Turning off loop lets each system finish its current cycle instead of being
					// cut off.
					main.loop = false;
				}
			}
		}
	}

	public void Disable(){
		disabled = true;
		effected.Clear ();
		enemyEffected.Clear ();
	}

	public void Enable(){
		disabled = false;
		effected.Clear ();
		if (particle) {
			particle.gameObject.SetActive (true);
			PlayParticle (particle);
			if (MonoSingleton<CameraManager>.GetInstance ().IsPositionInViewPort (transform.position)) {
				MonoSingleton<SoundManager>.GetInstance ().PlaySound (SE_open_wind,this.gameObject);
				inView = true;
			}
		}
	}

	void PlayParticle(GameObject obj){
		ParticleSystem[] currentPs = obj.GetComponentsInChildren<ParticleSystem> (true);
		if (currentPs != null) {
			for (int i = 0; i < currentPs.Length; i++) {
				if (particleLoop) {
					var main = currentPs [i].main;
					main.loop = true;
				}
				currentPs [i].Stop (true);
				currentPs [i].Play (true);
			}
		}
	}

	/// <summary>
	/// Force all ridigbodies in range
	/// </summary>
	public void Activate()
	{
		if(range){
			List<Collider2D> list = range.GetColliders ();
			if (list == null || list.Count == 0) {
				effected.Clear ();
			}
			// If neither player Header is in range, the player is forgotten, so re-entering
			// triggers a new slip.
			if (!list.Contains (Player.GetInstance ().GetLockedHeader<Header>().GetComponent<Collider2D>()) 
				&& !list.Contains (Player.GetInstance ().GetUnLockedHeader<Header>().GetComponent<Collider2D>())) {
				effected.Clear ();
			}
			if (list != null  && list.Count > 0) {
				for (int i = 0; i < list.Count; i++) {
					if (list [i] == null) {
						continue;
					}
					Header h = list [i].GetComponentInParent<Header> ();
					if (h) {
						Vector3 dir = (basedObj.transform.position - h.transform.position).normalized;
						if (this.limitAxis.magnitude > 0) {
							// Angle in degrees between the direction to the base and limitAxis.
							// With limitAxis (0,1), dir (1,0) gives 90 and is kept at limitDegree
							// 90, while dir (0,-1) gives 180 and is skipped.
							float angle = Mathf.Acos(Vector2.Dot(dir, this.limitAxis.normalized))* Mathf.Rad2Deg;  
							if (angle > this.limitDegree) {
								continue;
							}
						}
						// Only the locked Header is acted on. It is recorded so the slip fires
						// once while it stays in range, and the unlocked body is removed from the
						// record.
						if (Player.GetInstance ().GetLockedHeader<Header> () == h) {
							if (effected.Contains (Player.GetInstance ().GetLockedHeader<Rigidbody2D> ())) {
								continue;
							}
							effected.Add (Player.GetInstance ().GetLockedHeader<Rigidbody2D> ());
							if (effected.Contains (Player.GetInstance ().GetUnLockedHeader<Rigidbody2D> ())) {
								effected.Remove (Player.GetInstance ().GetUnLockedHeader<Rigidbody2D> ());
							}
							GameObject slipSticker = Instantiate (sticker, null);
							slipSticker.transform.position = new Vector3 (h.transform.position.x,
								h.transform.position.y, h.transform.position.z);
							h.AddInteractiveOn(slipSticker.GetComponentInChildren<Sticker> ());
							Player.GetInstance ().Lock (h.GetComponent<Rigidbody2D>());
							slipSticker.GetComponent<SlipEntity> ().SlipD (-dir);
						}
					} else {
						if (enemyEffected.Contains (list [i].GetComponent<Rigidbody2D>())) {
							continue;
						}
						enemyEffected.Add (list [i].GetComponent<Rigidbody2D>());
						Rigidbody2D body = list[i].GetComponent<Rigidbody2D>();
						if(body){
							Vector3 dir = basedObj.transform.position - body.transform.position;
							// An impulse of size force pointing away from basedObj: with the base
							// at (0,0), the body at (3,4) and force 7, the impulse is (4.2, 5.6).
							body.AddForce(-dir.normalized * force,ForceMode2D.Impulse);
							Debug.Log ("Add Wind Force " + body.name + " force");
						}
					}
				}
			}
		}
	}
}
