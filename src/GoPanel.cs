/*
 * Shows a panel naming the next camp when a ShowGo event fires, then hides it by itself. Show
 * activates the object and calls Enter, which triggers the Enter animation, starts two delayed
 * sounds and arms a 2.5-second countdown. Update runs that countdown down and, once it passes
 * zero, starts _DoHide, which sets the Leave flag, plays the close sound and deactivates the
 * object a second later. A HideGo event deactivates it at once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GoPanel: Panel<GoPanel> {
    public Text mapName;
    /// <summary>
    /// Seconds left before the automatic hide; Enter sets it to delay.
    /// </summary>
    private float time = 0f;
    private float delay = 2.5f;

    public override void Init()
    {
        base.Init();
        // The panel stays inactive until a ShowGo event, so Update does not count down before
        // then.
        gameObject.SetActive(false);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.ShowGo, Show);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.HideGo, Hide);
    }

    void OnDestroy()
    {
        // Unregisters both handlers so the event system stops calling into a destroyed panel.
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.ShowGo, Show);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.HideGo, Hide);
    }

    private IEnumerator _DelayPlaySE()
    {
        yield return new WaitForSeconds(0.3f);
        MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_open);
    }

    public void Enter()
    {
        // Clears the Leave flag that a previous _DoHide left set, before triggering Enter.
        GetComponent<Animator>().SetBool("Leave", false);
        GetComponent<Animator>().SetTrigger("Enter");

        StartCoroutine(_DelayPlaySE());

        // The map name is only rewritten when a current segment exists; otherwise the text from
        // the last showing stays.
        if (MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment()) {
            int nextSeg = Singleton<ProcedureSegmentCreator>.GetInstance().GetNextCampIndex(MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment().seq);
            // A next camp index equal to the current seq is treated as no further camp, and a
            // fixed text is shown instead.
            if (nextSeg != MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment().seq) {
                mapName.text = Singleton<ProcedureSegmentCreator>.GetInstance().GetDisplayNameOn(nextSeg);
            } else {
                mapName.text = "OwO";
            }
        }
        StartCoroutine(_PlayEnterSound());
        time = delay;
    }

    private IEnumerator _PlayEnterSound()
    {
        yield return new WaitForSeconds(0.5f);
        MonoSingleton<SoundManager>.GetInstance().PlaySound("Play_UI_Page", false, gameObject);
    }

    public override void Show()
    {
        // A hide still pending from the last showing is stopped. Activate first, because Unity
        // cannot start the coroutines in Enter on an inactive GameObject.
        StopAllCoroutines();
        gameObject.SetActive(true);
        Enter();
    }

    public override void Hide()
    {
        gameObject.SetActive(false);
    }

    private IEnumerator _DelayEnter()
    {
        yield return new WaitForSeconds(0.6f);
        Enter();
    }

    private IEnumerator _DoHide()
    {
        GetComponent<Animator>().SetBool("Leave", true);
        MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_close);
        yield return new WaitForSeconds(1f);
        Hide();
    }

    void Update()
    {
        time -= Time.deltaTime;
        if (time < 0f)
        {
            // Parks the timer at float.MaxValue so _DoHide starts only once per Enter; the next
            // Enter resets it to delay.
            time = float.MaxValue;
            StartCoroutine(_DoHide());
        }
    }
}
