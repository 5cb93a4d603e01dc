/*
 * Shows a single animated text hint for tutorial, login and screenshot-share events, and hides it
 * on the matching hide events or on PlayerDied. Init hides the panel, caches its Animator and
 * subscribes ShowHint or HideHint to each event, and OnDestroy removes the same pairs. ShowHint
 * picks the label text from the event type. Login and share results also hide themselves after two
 * seconds through _DelayHide, while tutorial hints stay up until a hide event arrives. Hiding
 * plays the Leave animation and calls Hide 0.6 seconds later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class HintPanel : Panel<HintPanel>
{   
    private Animator anim;

    public Text label;

    public override void Init()
    {
        base.Init();

        gameObject.SetActive(false);
        anim = GetComponent<Animator>();

        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.ShowTutorialAttack, ShowHint);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.ShowTutorialMove, ShowHint);

        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.HideTutorialAttack, HideHint);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.HideTutorialMove, HideHint);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.ChinaSocialLoginSuccess, ShowHint);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.ChinaSocialLoginFailure, ShowHint);

        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.PlayerDied, HideHint);

        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.ShareScreenShotFailure, ShowHint);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.ShareScreenShotSuccess, ShowHint);

        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.ShowTutorialSwipe, ShowHint);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.HideTutorialSwipe, HideHint);
    }

    void OnDestroy()
    {
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.ShowTutorialAttack, ShowHint);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.ShowTutorialMove, ShowHint);

        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.HideTutorialAttack, HideHint);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.HideTutorialMove, HideHint);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.ChinaSocialLoginSuccess, ShowHint);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.ChinaSocialLoginFailure, ShowHint);

        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.PlayerDied, HideHint);

        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.ShareScreenShotFailure, ShowHint);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.ShareScreenShotSuccess, ShowHint);

        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.ShowTutorialSwipe, ShowHint);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.HideTutorialSwipe, HideHint);
    }
    
    public void ShowHint(GameEvent evt)
    {
        // A show event that arrives while the hint is already visible is ignored entirely, so the
        // label keeps its current text and no second Enter trigger or delayed hide is started.
        if (!gameObject.activeInHierarchy)
        {
            // Activation must come before the StartCoroutine calls below, since Unity does not run
            // coroutines on an inactive GameObject.
            gameObject.SetActive(true);
            anim.SetTrigger("Enter");
            // Each branch compares the event's int type with the enum value cast to int; at most
            // one matches, so the order of the branches does not matter.
            if (evt.type == (int)SystemEventType.ShowTutorialAttack)
            {
                label.text = Singleton<TextManager>.GetInstance().GetText("text_085");
            }
            if (evt.type == (int)SystemEventType.ShowTutorialMove)
            {
                label.text = Singleton<TextManager>.GetInstance().GetText("text_088");
            }
            if (evt.type == (int)SystemEventType.ShowTutorialSwipe)
            {
                label.text = Singleton<TextManager>.GetInstance().GetText("DLC_text20");
            }
            if (evt.type == (int)SystemEventType.ChinaSocialLoginSuccess)
            {
                if (Singleton<LoginManager>.GetInstance().GetLoginProxy() != null)
                {
                    // When the login manager has a proxy, its debug info is appended after the
                    // text with one space between.
                    label.text = Singleton<TextManager>.GetInstance().GetText("text_092") + " " + Singleton<LoginManager>.GetInstance().GetLoginProxy().GetDebugInfo();
                }
                else 
                {
                    label.text = Singleton<TextManager>.GetInstance().GetText("text_092");
                }
                StartCoroutine(_DelayHide());
            }
            if (evt.type == (int)SystemEventType.ChinaSocialLoginFailure)
            {
                label.text = Singleton<TextManager>.GetInstance().GetText("text_091");
                StartCoroutine(_DelayHide());
            }
            if (evt.type == (int)SystemEventType.ShareScreenShotSuccess)
            {
                label.text = "分享成功";
                StartCoroutine(_DelayHide());
            }
            if (evt.type == (int)SystemEventType.ShareScreenShotFailure)
            {
                label.text = "分享失败";
                StartCoroutine(_DelayHide());
            }
        }
    }

    IEnumerator _Hide(float t)
    {
        yield return new WaitForSeconds(t);
        Hide();
    }

    public IEnumerator _DelayHide() 
    {
        yield return new WaitForSeconds(2f);

        // HideHint ignores its argument, so passing null is enough to reuse it from here.
        HideHint(null);
    }

    public void HideHint(GameEvent evt)
    {
        // Guards against a second hide while the panel is already inactive, which would also fail
        // to start the coroutine below.
        if (gameObject.activeInHierarchy)
        {
            // Clearing a pending Enter keeps it from firing after Leave and replaying the entry
            // animation.
            anim.ResetTrigger("Enter");
            anim.SetTrigger("Leave");

            // The 0.6-second wait gives the Leave animation time to play before Hide is called.
            StartCoroutine(_Hide(0.6f));
        }
    }
}
