/*
 * Runs a checkpoint. It tracks Header colliders overlapping its trigger and, while not yet
 * activated, triggers once the player's locked header is among them, then saves progress.
 * Triggered shows the activated state, dispatches flag and store events, records progress,
 * disables the player and shows progress a second later. Transition then plays a mask that moves
 * from the camera to the header, grows, waits and shrinks. A CampReverseTransition event plays the
 * same animation backwards with swapped counter lengths and releases the player's brake. ShowUI
 * waits out the full animation, destroys the mask and cover, and dispatches completion or restart
 * UI events depending on direction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CheckPointer : CopyableBase
{
    public Vector3 birthOffset = Vector3.zero;
    public GameObject activateState;
    public string SE_OnActivated;
    /// <summary>
    /// Headers currently overlapping the trigger; Update matches them against the player's locked
    /// header.
    /// </summary>
    private List<Header> headers = new List<Header>();
    private GameObject sceneMask, sceneCover;

    /// <summary>
    /// 1 plays the forward transition and -1 the reverse; Tick receives deltaTime scaled by this
    /// value.
    /// </summary>
    private float direction = 1;
    private bool isTransition, isEliminate;
    private float transitionTime = 1.0f;

    private Vector3 originalPos;
    private Vector3 originalScale;
    private float eliminateTime = 0.3f;
    /// <summary>
    /// Pause between the grow and shrink phases; ShowUI adds it to both phase lengths, 1.0 + 0.3 +
    /// 0.8 = 2.1 seconds.
    /// </summary>
    private float eliminateWaitTime = 0.8f;
    private float timeStamp;

    private Counter transitionCounter;
    private Counter eliminateCounter;

    /// <summary>
    /// The mask's prefab scale, restored as the growth start once the reverse shrink phase ends.
    /// </summary>
    private Vector3 defaultScale;

    private void Awake()
    {
        if (activateState)
        {
            activateState.gameObject.SetActive(false);
        }
        // Subscribed here and removed in OnDestroy, so the reverse transition reaches each live
        // checkpoint.
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.CampReverseTransition, TriggerredRevert);
    }
    private void Update()
    {

        if (isTransition)
        {
            if (direction > 0)
            {
                TransitionSequence();
            }
            else
            {
                TransitionRevert();
            }
        }
        // The check runs only while activateState is hidden, and Triggered shows it through
        // Activate, so the save happens once; with no activateState the check never runs.
        if (activateState && !activateState.gameObject.activeSelf)
        {
            for (int i = 0; i < headers.Count; i++)
            {
                if (MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>() == headers[i])
                {

                    Triggered();
                    // Progress is recorded in Triggered and saved here, after the trigger.
                    MonoSingleton<ProcedureManager>.GetInstance().SaveRecordInformation();
                    Singleton<GameStatus>.GetInstance().Save();
                }

            }

        }

    }


    public override void Copy(CopyableBase copy)
    {
        base.Copy(copy);

        // Copies birthOffset only when the source carries a CheckPointer.
        if (copy)
        {
            CheckPointer pointer = copy.GetComponent<CheckPointer>();
            if (pointer)
            {
                this.birthOffset = pointer.birthOffset;
            }
        }

    }

    public void Activate(bool instant = true)
    {
        if (activateState)
        {
            activateState.gameObject.SetActive(true);
        }

        // Instant activation puts flags straight into their idle pose; the animated path also
        // opens the store.
        if (instant)
        {
            Singleton<GameEventSystem>.GetInstance().DispatchEvent(GameEventType.Part_Common_FlagDisappear_Instant);
        }
        else
        {
            Singleton<GameEventSystem>.GetInstance().DispatchEvent(GameEventType.Part_Common_FlagDisappear);
            Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.StoreOpen);
        }


    }


    private void StartRevertTransition()
    {


        // The reverse run starts with mask and cover at the locked header, 0.5 in front of the
        // camera on z, and with the mask's start scale fixed at the grown 1.8.
        sceneMask = GameObject.Instantiate((Resources.Load("Prefabs/System/SceneMask") as GameObject), transform.parent);
        sceneCover = GameObject.Instantiate((Resources.Load("Prefabs/System/SceneCover") as GameObject), transform.parent);

        Vector3 position = MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().transform.position;
        sceneMask.transform.position = new Vector3(position.x, position.y, MonoSingleton<CameraManager>.GetInstance().mainCamera.transform.position.z + 0.5f);

        sceneCover.transform.position = new Vector3(position.x, position.y, MonoSingleton<CameraManager>.GetInstance().mainCamera.transform.position.z + 0.5f);


        // Each counter's duration is set to its length here, and the reverse run then ticks both
        // with negative deltas.
        transitionCounter.duration = transitionCounter.length;
        eliminateCounter.duration = eliminateCounter.length;
        originalPos = sceneMask.transform.position;
        defaultScale = sceneMask.transform.localScale;

        originalScale = Vector3.one * 1.8f;


        timeStamp = eliminateWaitTime;



    }
    private void StartTransition()
    {


        // The forward run starts with mask and cover centered on the camera, 0.5 in front of it on
        // z.
        sceneMask = GameObject.Instantiate((Resources.Load("Prefabs/System/SceneMask") as GameObject), transform.parent);
        sceneCover = GameObject.Instantiate((Resources.Load("Prefabs/System/SceneCover") as GameObject), transform.parent);

        sceneMask.transform.position = new Vector3(MonoSingleton<CameraManager>.GetInstance().mainCamera.transform.position.x, MonoSingleton<CameraManager>.GetInstance().mainCamera.transform.position.y, MonoSingleton<CameraManager>.GetInstance().mainCamera.transform.position.z + 0.5f);

        sceneCover.transform.position = new Vector3(MonoSingleton<CameraManager>.GetInstance().mainCamera.transform.position.x, MonoSingleton<CameraManager>.GetInstance().mainCamera.transform.position.y, MonoSingleton<CameraManager>.GetInstance().mainCamera.transform.position.z + 0.5f);

        defaultScale = sceneMask.transform.localScale;
        originalPos = sceneMask.transform.position;
        originalScale = sceneMask.transform.localScale;

        // Relies on the counters created by Triggered; transitionCounter has no value before the
        // first Triggered or TriggerredRevert call.
        transitionCounter.Reset();
        isTransition = true;
        timeStamp = eliminateWaitTime;



    }

    private void EndTransition()
    {
        Destroy(sceneMask);
        Destroy(sceneCover);
        isTransition = false;
        isEliminate = false;
    }

    private void TransitionSequence()
    {
        // Grow phase: position and scale follow the counter's percent while not eliminating; scale
        // progress is clamped to 0–1 and position is not.
        transitionCounter.Tick(Time.deltaTime * direction);

        if (sceneMask && !isEliminate)
        {
            sceneMask.transform.position = Vector3.Lerp(originalPos, MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().transform.position, transitionCounter.Percent());
            sceneMask.transform.localScale = Vector3.Lerp(originalScale, Vector3.one * 1.8f, Mathf.Max(0, Mathf.Min(1, transitionCounter.Percent())));

        }

        // After growth the run waits eliminateWaitTime, then captures the scale reached and
        // shrinks it to zero over eliminateCounter.
        if (transitionCounter.IsExpired())
        {
            timeStamp -= Time.deltaTime;
            if (timeStamp <= 0)
            {
                if (!isEliminate)
                {
                    isEliminate = true;
                    eliminateCounter.Reset();
                    originalScale = sceneMask.transform.localScale;
                }
                if (isEliminate)
                {
                    eliminateCounter.Tick(Time.deltaTime * direction);
                    sceneMask.transform.localScale = Vector3.Lerp(originalScale, Vector3.zero, Mathf.Max(0, Mathf.Min(1, eliminateCounter.Percent())));
                }


            }

        }



    }
    /// <summary>
    /// Reverse order: the shrink phase plays first, since TriggerredRevert sets isEliminate, then
    /// after the wait the growth phase plays on transitionCounter.
    /// </summary>
    private void TransitionRevert()
    {
        eliminateCounter.Tick(Time.deltaTime * direction);
        if (sceneMask && isEliminate)
        {
            eliminateCounter.Tick(Time.deltaTime * direction);
            sceneMask.transform.localScale = Vector3.Lerp(originalScale, Vector3.zero, Mathf.Max(0, Mathf.Min(1, eliminateCounter.Percent())));
            sceneMask.transform.position = Vector3.Lerp(originalPos, MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().transform.position, Mathf.Max(0, Mathf.Min(1, eliminateCounter.Percent())));

            if (eliminateCounter.IsExpired())
            {
                isEliminate = false;
                originalScale = defaultScale;
                // The player's brake, set in TriggerredRevert, is released as soon as the reversed
                // shrink phase finishes.
                MonoSingleton<Player>.GetInstance().brake = false;
            }

        }
        if (!isEliminate)
        {
            timeStamp -= Time.deltaTime;
            if (timeStamp <= 0)
            {
                transitionCounter.Tick(Time.deltaTime * direction);
                if (transitionCounter.IsExpired())
                {
                    // Stops Update from driving the mask; ShowUI still destroys the mask after its
                    // fixed delay.
                    isTransition = false;

                }
                else
                {
                    sceneMask.transform.position = Vector3.Lerp(originalPos, MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().transform.position, transitionCounter.Percent());
                    sceneMask.transform.localScale = Vector3.Lerp(originalScale, Vector3.one * 1.8f, Mathf.Max(0, Mathf.Min(1, transitionCounter.Percent())));

                }
            }

        }
    }


    public void Transition()
    {
        // The player stays braked while the forward mask plays.
        MonoSingleton<Player>.GetInstance().brake = true;
        StartTransition();
        StartCoroutine(ShowUI());
    }


    public void Triggered()
    {
        Activate(false);

        direction = 1;
        // Fresh counters on each trigger: 1.0 second for growth and 0.3 for shrinking.
        transitionCounter = new Counter(transitionTime);
        eliminateCounter = new Counter(eliminateTime);

        MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_OnActivated, gameObject);
        MonoSingleton<SoundManager>.GetInstance().SwitchBgm("Success");

        MonoSingleton<ProcedureManager>.GetInstance().Record();
        MonoSingleton<Player>.GetInstance().Disable();
        StartCoroutine(ShowProgress());

    }

    private IEnumerator ShowProgress()
    {
        yield return new WaitForSeconds(1.0f);
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.HideInput);
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ShowProgress);
    }

    public void TriggerredRevert(GameEvent evt)
    {
        // Lengths are swapped for the reverse run: 0.3 for transitionCounter and 1.0 for
        // eliminateCounter.
        transitionCounter = new Counter(eliminateTime);
        eliminateCounter = new Counter(transitionTime);
        direction = -1;
        StartRevertTransition();
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.HideInput);
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.HideProgress);
        isEliminate = true;
        isTransition = true;
        Activate();
        MonoSingleton<Player>.GetInstance().brake = true;
        StartCoroutine(ShowUI());
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only non-trigger Header colliders are tracked, and only before activation.
        if (collision.GetComponent<Header>() != null && !collision.isTrigger && !activateState.gameObject.activeSelf)
        {
            if (!headers.Contains(collision.GetComponent<Header>()))
            {
                headers.Add(collision.GetComponent<Header>());

            }
        }

    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        // Exit removes a header whether or not the checkpoint is activated, so the list keeps to
        // current overlaps.
        if (collision.GetComponent<Header>() != null && !collision.isTrigger)
        {
            if (headers.Contains(collision.GetComponent<Header>()))
            {
                headers.Remove(collision.GetComponent<Header>());
            }
        }

    }

    IEnumerator ShowUI()
    {
        // Fixed 2.1-second wait whatever the counters' progress, so the mask is destroyed on this
        // timer.
        yield return new WaitForSeconds(transitionTime + eliminateTime + eliminateWaitTime);
        EndTransition();
        Resources.UnloadUnusedAssets();
        // The forward run completes the checkpoint; the reverse run shows the go prompt and
        // restores input.
        if (direction > 0)
        {
            Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ShowComplete);
        }
        else
        {
            Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ShowGo);
            Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ShowInput);

        }

    }


    private void OnDestroy()
    {
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.CampReverseTransition, TriggerredRevert);
        headers.Clear();
        headers = null;
    }

    private void OnTriggerStay2D(Collider2D collision)
    {

        // Repeats the enter check each physics step, so an overlapping header missing from the
        // list gets added.
        if (collision.GetComponent<Header>() != null && !collision.isTrigger && !activateState.gameObject.activeSelf)
        {
            if (!headers.Contains(collision.GetComponent<Header>()))
            {
                headers.Add(collision.GetComponent<Header>());

            }
        }

    }

    private void OnDrawGizmos()
    {
    }

    private void OnDrawGizmosSelected()
    {
    }

}
