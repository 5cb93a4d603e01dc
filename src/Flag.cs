/*
 * Plays a flag's disappear animation in response to the checkpoint flag events. Each Flag
 * subscribes to both events in Awake and unsubscribes in OnDestroy. The animated event plays
 * idle2sd once, then loops sd and spawns a fade particle. The instant event loops sd straight
 * away.
 */
using UnityEngine;
using Spine.Unity;

public class Flag : MonoBehaviour
{
    SkeletonAnimation anim;
    MeshRenderer render;
    public GameObject particle;
    public GameObject fadeParticle;

    private bool flagTrans = false;
    private Counter flagDuration = new Counter(1.0f);

    private void Awake()
    {
        render = GetComponentInChildren<MeshRenderer>();
        anim = GetComponentInChildren<SkeletonAnimation>(true);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(GameEventType.Part_Common_FlagDisappear, OnDisappear);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(GameEventType.Part_Common_FlagDisappear_Instant, OnDisappear_Instant);


    }

    void OnIdle(Spine.TrackEntry trackEntry)
    {
        // Unhooks itself from the finished entry before looping sd, so the handler runs once per
        // disappear.
        anim.AnimationState.GetCurrent(0).Complete -= OnIdle;
        anim.AnimationState.SetAnimation(0, "sd", true);
    }

    void OnDisappear(GameEvent evt)
    {
        if (anim)
        {
            // Playing on track 0 replaces whatever was there; the Complete hook is added to this
            // new entry.
            anim.AnimationState.SetAnimation(0, "idle2sd", false);
            anim.AnimationState.GetCurrent(0).Complete += OnIdle;
        }
        if (fadeParticle)
        {
            // Spawned under the flag's segment root, at the flag's position and with unit scale.
            GameObject go = GameObject.Instantiate(fadeParticle, ProcedureSegment.GetSegmentRoot(this.transform));
            go.transform.position = this.transform.position;
            go.transform.localScale = Vector3.one;
        }

    }
    void OnDisappear_Instant(GameEvent evt)
    {
        anim.AnimationState.SetAnimation(0, "sd", true);
    }
    private void OnDestroy()
    {
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(GameEventType.Part_Common_FlagDisappear, OnDisappear);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(GameEventType.Part_Common_FlagDisappear_Instant, OnDisappear_Instant);
    }

    void Update()
    {

    }
}
