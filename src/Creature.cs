/*
 * Base for creatures that react to the camera. Each frame, UpdateView tests the rigid body's
 * position, or the object's own position if there is none, against the viewport. It then raises
 * OnEnterView once on entry, OnInView while the creature stays visible, and OnLeaveView once on
 * exit. Subclasses override these hooks. Hide disables damage receivers, shrinks the body, and
 * destroys the object after a delay that also counts a kill.
 */
using UnityEngine;
using System.Collections;

public class Creature : MonoBehaviour {
    public float hideTime = 0.3f;
    public float dealyTime = 0.3f;

    [HideInInspector]
    public bool inView;
    [HideInInspector]
    public Rigidbody2D rigdBody;
    public virtual void Hide()
    {
        var body = GetComponentInChildren<Rigidbody2D>();
        foreach( var receiver in GetComponentsInChildren<AcceptDamageEntity>())
        {
            receiver.enabled = false;
        }
        iTween.ScaleTo(body.gameObject, Vector3.zero, hideTime);
        StartCoroutine(_Destory());
    }

    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Uses the Rigidbody2D of the child EnemyEntity. Without one, rigdBody stays null and view
    /// checks fall back to this transform.
    /// </summary>
    public virtual void Init()
    {
        var entity = GetComponentInChildren<EnemyEntity>();
        if (entity)
            rigdBody = entity.GetComponent<Rigidbody2D>();
    }

    private IEnumerator _Destory()
    {
        yield return new WaitForSeconds(dealyTime);
        // Only the Hide path increments enemyKilled. Dead destroys the object without counting.
        Singleton<GameStatus>.GetInstance().enemyKilled++;
        GameObject.Destroy(gameObject);
    }

    public virtual void Hurt()
    {

    }

    public virtual void Idle()
    {

    }

    public virtual void Dead()
    {
        OnLeaveView();
        GameObject.Destroy(gameObject);
    }

    void Update()
    {
        UpdateView();
    }

    public void UpdateView()
    {
        var position = rigdBody == null ? transform.position : rigdBody.transform.position;
        if (MonoSingleton<CameraManager>.GetInstance().IsPositionInViewPort(position))
        {
            if (!inView)
            {
                inView = true;
                OnEnterView();
            }
            else
            {
                OnInView();
            }
        }
        else
        {
            if (inView)
            {
                inView = false;
                OnLeaveView();
            }
        }
    }
    public virtual void OnEnterView()
    {

    }

    public virtual void OnLeaveView()
    {

    }

    public virtual void OnInView()
    {

    }
}
