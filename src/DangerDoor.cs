/*
 * Guards a group of fork enemies that move along a PathMoveEntity. Each child enemy's player
 * collision calls Pause, which halts the path for hitPlayerPauseTime and stops the loop sound.
 * Update resumes the path once the timer expires and the player is alive, replaying the enter
 * sound if the door is visible. Appear enables the fork animator and enemy and disables the Door
 * component. Enter sounds play only after Appear, while not paused and before the path completes.
 */
using UnityEngine;

public class DangerDoor : Creature
{
    public GameObject forkGroup;
    private bool hasAppear = false;
    private EnemyEntity[] children;

    public bool dangerInDefault = true;
    bool inPause = false;
    Counter pauseDuration;
    public float hitPlayerPauseTime = 2f;

    public string SE_on_EnterView;
    public string SE_on_LeaveView;

    void Start()
    {
        children = forkGroup.GetComponentsInChildren<EnemyEntity>();
        if(forkGroup.GetComponentInChildren<Animator>())
            forkGroup.GetComponentInChildren<Animator>().enabled = false;


        pauseDuration = new Counter(hitPlayerPauseTime);
        pauseDuration.Clamp();

        for (int i = 0; i < children.Length; i++)
        {
            // Bound by method name, so renaming Pause silently breaks the hook.
            children[i].OnColliderPlayer.Add(new EventDelegate(this,"Pause"));
        }

        if (!dangerInDefault)
        {
            if (forkGroup.GetComponentInChildren<EnemyEntity>())
                forkGroup.GetComponentInChildren<EnemyEntity>().enabled = false;
        }
    }

    public void Pause()
    {
        GetComponent<PathMoveEntity>().Pause();
        inPause = true;
        pauseDuration.Reset();
        OnLeaveView();
    }

    public void Appear()
    {
        forkGroup.GetComponentInChildren<Animator>().enabled = true;
        GetComponent<Door>().enabled = false;
        hasAppear = true;
        if (forkGroup.GetComponentInChildren<EnemyEntity>())
            forkGroup.GetComponentInChildren<EnemyEntity>().enabled = true;
        if (inView)
        {
            OnEnterView();
        }
    }

    void OnDestroy()
    {
        OnLeaveView();
    }

    /// <summary>
    /// Clearing rigdBody blocks later enter and leave sounds and makes view checks use this
    /// transform.
    /// </summary>
    public void Break()
    {
        OnLeaveView();
        rigdBody = null;
    }

    public override void OnEnterView()
    {
        base.OnEnterView();
        if(!inPause && hasAppear && !GetComponent<PathMoveEntity>().completed && rigdBody)
            MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_on_EnterView, rigdBody.gameObject);
    }

    public override void OnLeaveView()
    {
        base.OnLeaveView();
        if(rigdBody)
            MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_on_LeaveView,false, rigdBody.gameObject);
    }

    void Update()
    {
        UpdateView();
        if (inPause)
        {
            pauseDuration.Tick(Time.deltaTime);
            if (pauseDuration.IsExpired())
            {
                // While the player is dead the door stays paused. The expired timer is checked
                // again each frame until the player is alive.
                if (!MonoSingleton<Player>.GetInstance().isDead)
                {
                    inPause = false;
                    if (inView)
                    {
                        OnEnterView();
                    }
                    GetComponent<PathMoveEntity>().Resume();
                }
            }
        }
    }
}
