/*
 * Copying matches position, rotation, scale and circle radius to the source, but only when the
 * source also carries a SkateEntity.
 */
using UnityEngine;

public class SkateEntity : CopyableBase {
	public override void Copy(CopyableBase copy){
		if(copy){
			SkateEntity se = copy.GetComponent<SkateEntity>();
			if(se){
				transform.position = copy.transform.position;
				transform.localEulerAngles = copy.transform.localEulerAngles;
				transform.localScale = copy.transform.localScale;
				if(GetComponent<CircleCollider2D>() && se.GetComponent<CircleCollider2D>()){
					GetComponent<CircleCollider2D>().radius = se.GetComponent<CircleCollider2D>().radius;
				}
			}
		}
	}
}
