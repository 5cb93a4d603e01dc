/*
 * Gives damage a rotational punch on the object's only sprite, or on the object itself when it has
 * no sprite or several.
 */
using UnityEngine;

public class ShakeEntity : AcceptDamageEntity {
	[HideInInspector]
	public GameObject target;
	public float ratio = 10;
	void Start(){
		SpriteRenderer [] renderers = GetComponentsInChildren<SpriteRenderer> ();
		if(renderers != null && renderers.Length == 1){
			target = renderers[0].gameObject;
		}else{
			target = gameObject;
		}
	}

	public override void Damage (Vector2 direction, float distance, GameObject from, int damage){
		base.Damage (direction, distance, from, damage);
		if (target && ratio > 0) {
			// Closer hits punch harder: distance 1 gives force 4, a 40° punch lasting 4 s at ratio
			// 10, while distance 4 or more gives 1.
			float force = 5 - Mathf.Min(distance, 4);
			iTween.PunchRotation (target.gameObject, new Vector3 (0, 0, force * ratio), force);
		}
	}

	public override void Copy(CopyableBase copy){
		if(copy){
			ShakeEntity se = copy.GetComponent<ShakeEntity>();
			if(se){
				ratio = se.ratio;
			}
		}
	}
}
