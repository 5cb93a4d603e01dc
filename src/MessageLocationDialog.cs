/*
 * Holds three actions and a link callback, and each Display call replaces all four. The buttons
 * fire on press down and are routed by index to Choose. Choose takes the action before hiding and
 * runs it afterwards, so an action that calls Display again leaves the dialog shown with its new
 * content.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Three-choice dialog (the player's region in the privacy flow). Each choice hides the dialog,
/// then runs its action; a link in the text runs the link action with the link's id.
/// </summary>
public class MessageLocationDialog : MonoSingleton<MessageLocationDialog>
{
    public Text titleLabel;
    public Text textLabel;
    public Button firstBtn;
    public Button secondBtn;
    public Button thirdBtn;
    Action[] actions = new Action[3];
    Action<string> _onHyperlink;

    public override void Init()
    {
        base.Init();
        EventTriggerListener.Get(firstBtn.gameObject).onDown += OnFirst;
        EventTriggerListener.Get(secondBtn.gameObject).onDown += OnSecond;
        EventTriggerListener.Get(thirdBtn.gameObject).onDown += OnThird;
        // The link listener is only added when textLabel carries an ExText component.
        if (textLabel && textLabel.GetComponent<ExText>())
        {
            textLabel.GetComponent<ExText>().onHrefClick.AddListener(OnHrefClick);
        }
        // Init ends hidden, so the dialog appears only through Display.
        Hide();
    }

    void OnDestroy()
    {
        EventTriggerListener.Get(firstBtn.gameObject).onDown -= OnFirst;
        EventTriggerListener.Get(secondBtn.gameObject).onDown -= OnSecond;
        EventTriggerListener.Get(thirdBtn.gameObject).onDown -= OnThird;
    }

    void OnFirst(GameObject go)
    {
        Choose(0);
    }

    void OnSecond(GameObject go)
    {
        Choose(1);
    }

    void OnThird(GameObject go)
    {
        Choose(2);
    }

    void Choose(int i)
    {
        MonoSingleton<SoundManager>.GetInstance().PlayUIConfirm();
        Action action = actions[i];
        Hide();
        // A null action only closes the dialog.
        if (action != null)
        {
            action();
        }
    }

    void OnHrefClick(string id)
    {
        if (_onHyperlink != null)
        {
            _onHyperlink(id);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Display(string title, string msg, Action first, Action second, Action third, string szFirst, string szSecond, string szThird, Action<string> hyperlinkCallback = null)
    {
        actions[0] = first;
        actions[1] = second;
        actions[2] = third;
        // Passing no callback stores null, so link clicks do nothing until a later Display
        // supplies one.
        _onHyperlink = hyperlinkCallback;
        if (titleLabel)
        {
            titleLabel.text = title;
        }
        // textLabel is required here, unlike the optional titleLabel.
        textLabel.text = msg;
        SetLabel(firstBtn, szFirst);
        SetLabel(secondBtn, szSecond);
        SetLabel(thirdBtn, szThird);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Each button needs a LocalText somewhere beneath it, inactive ones included. Its key is
    /// replaced and Refresh is called so the new key takes effect.
    /// </summary>
    static void SetLabel(Button button, string key)
    {
        LocalText label = button.GetComponentInChildren<LocalText>(true);
        label.key = key;
        label.Refresh();
    }
}
