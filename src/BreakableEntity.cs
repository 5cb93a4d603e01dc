/*
 * Breaks a destructible body when it takes damage, and two frames later pushes each child
 * rigidbody away from a point beside the hit.
 */
using UnityEngine;
using System.Collections;

public class BreakableEntity : AcceptDamageEntity {

    Destructible2D.D2dDestructible body;
    public float force = 2.0f;
    Vector3 pushOrigin;

	// Use this for initialization
	void Start () {
        body = GetComponent<Destructible2D.D2dDestructible>();
	}

    private IEnumerator _ApplyDamage()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
                
        // Inactive children are included, and because the lookup runs after the wait, pieces
        // created in between are pushed too.
        Rigidbody2D[] bodys = GetComponentsInChildren<Rigidbody2D>(true);
        if(bodys != null)
        {
            for(int i = 0; i < bodys.Length; i++)
            {
                Vector3 dist = bodys[i].transform.position - pushOrigin;
                bodys[i].bodyType = RigidbodyType2D.Dynamic;
                bodys[i].AddForce(dist.normalized * force,  ForceMode2D.Impulse);
            }
        }
    }

    public override void Damage(Vector2 direction, float distance, GameObject from, int damge)
    {
        base.Damage(direction, distance, from, damge);
        if(body)
        {
            body.Damage += damge;
        }

        // Example: at (0, 0) with direction (1, 0) the origin is (1, 0), so a piece at (-1, 0)
        // gets an impulse of (-2, 0). Damage that arrives before the wait ends overwrites this
        // shared point.
        pushOrigin = transform.position + new Vector3(direction.x,direction.y,0);

        StartCoroutine(_ApplyDamage());
    }
}
