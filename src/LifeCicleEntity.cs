/*
 * Base with overridable birth and death hooks; death destroys the object.
 */
using UnityEngine;

public class LifeCicleEntity : MonoBehaviour {

    public virtual void OnBirth()
    {

    }
    public virtual void OnDie()
    {
        Destroy(gameObject);
    }
}
