/*
 * Wraps a CPC_WayPoint path and a SequencePath behind pause, resume and delayed start calls, and
 * reacts when the active path reports completion. Start binds the path to the body and registers
 * OnPathComplete, and Copy rebuilds the path setup from another entity.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Drives a body along a CPC_WayPoint or a SequencePath; a multiPath wins when both are set.
/// </summary>
public class PathMoveEntity : CopyableBase
{
    public CPC_WayPoint path;
    public SequencePath multiPath;
    public Rigidbody2D body;
    public bool completed;
    public bool paused = true;
    public float delay = 0.5f;
    public void Pause()
    {
        if (multiPath)
        {
            multiPath.PausePath();
        }
        else if (path)
        {
            path.PausePath();
        }
    }
    /// <summary>
    /// Ignored while the player is dead, so a paused path stays paused.
    /// </summary>
    public void Resume()
    {
        if(!MonoSingleton<Player>.GetInstance().isDead)
        {
            if (multiPath)
            {
                multiPath.ResumePath();
            }
            else if (path)
            {
                path.ResumePath();
            }
        }
    }

    /// <summary>
    /// Waits delay seconds before starting, while StartPath itself returns at once.
    /// </summary>
    IEnumerator _StartPath()
    {
        yield return new WaitForSeconds(delay);
        if (multiPath)
        {
            multiPath.StartPath();
        }
        else if (path)
        {
            path.StartPath();
        }
    }
    public void StartPath()
    {
        StartCoroutine(_StartPath());
    }

    public override void Copy(CopyableBase copy)
    {
        base.Copy(copy);
        if(copy)
        {
            PathMoveEntity _copyEntity = copy.GetComponent<PathMoveEntity>();
            if(_copyEntity)
            {
                if(path)
                {
                    // DestroyImmediate removes the old path child at once, before its replacement
                    // is created under the same transform.
                    DestroyImmediate(path.gameObject);
                }
                if(_copyEntity.path)
                {
                    path = Instantiate(_copyEntity.path, transform).GetComponent<CPC_WayPoint>();
                    // Keeps the source's name instead of the clone name that Instantiate assigns.
                    path.name = _copyEntity.path.name;
                    path.selectedCamera = body.transform;
                }
                if(_copyEntity.multiPath)
                {
                    // The multiPath is shared with the copy source, not cloned; it is rebound to
                    // this body.
                    _copyEntity.multiPath.Change(body.gameObject);
                    multiPath = _copyEntity.multiPath;
                }
                delay = _copyEntity.delay;
            }
        }
    }

    public void OnPathComplete()
    {
        EnemyEntity _enemy = GetComponentInChildren<EnemyEntity>();
        if(_enemy)
        {
            _enemy.showOutScreenIndicator = false;
        }
        if (GetComponent<DangerDoor>())
        {
            GetComponent<DangerDoor>().OnLeaveView();
        }
        completed = true;
        if(GetComponentInChildren<Animator>())
        {
            // "Leave" must match a bool parameter in the Animator.
            GetComponentInChildren<Animator>().SetBool("Leave", true);
        }
    }

    void Start()
    {
        if(multiPath)
        {
            // The handler is bound by method name, so renaming OnPathComplete silently breaks
            // completion.
            multiPath.OnCompletePath.Add(new EventDelegate(this, "OnPathComplete"));
            multiPath.Change(body.gameObject);
        }
        else if(path && body)
        {
            path.selectedCamera = body.transform;
            path.OnCompletePath.Add(new EventDelegate(this, "OnPathComplete"));
        }
    }
}
