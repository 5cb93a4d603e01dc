/*
 * A singleton modal dialog with one or two buttons. Init hooks the presses, saves the buttons'
 * default label keys and hides the box. Each Display overload stores its callbacks, sets the
 * message and labels, and activates the box. A confirm or cancel press plays a sound, hides the
 * box and only then runs the stored callback. The title button acts as cancel. Hyperlink clicks in
 * an ExText label pass the link id to the optional callback.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class MessageBox : MonoSingleton<MessageBox>
{
	Action _onConfirm;
    Action _onCancel;
    Action<string> _onHyperlink;
    public Text textLabel;
    public Button confirmBtn;
    public Button cancelBtn;
    public Button titleBtn;
	string confirmLabel;
	string cancelLabel;
	public override void Init ()
	{
		base.Init ();
		EventTriggerListener.Get (confirmBtn.gameObject).onDown += OnConfirm;
		EventTriggerListener.Get (cancelBtn.gameObject).onDown += OnCancel;
		EventTriggerListener.Get (titleBtn.gameObject).onDown += OnCancel;
		// Default keys are saved once, so an empty szConfirm or szCancel in a later Display
		// restores them after a custom label.
		confirmLabel = confirmBtn.GetComponentInChildren<LocalText> ().key;
		cancelLabel = cancelBtn.GetComponentInChildren<LocalText> ().key;
        if(textLabel && textLabel.GetComponent<ExText>())
        {
            textLabel.GetComponent<ExText>().onHrefClick.AddListener(OnHrefClick);
        }
        Hide ();
	}

    private void OnHrefClick(string id)
    {
        if(_onHyperlink!=null)
        {
            _onHyperlink(id);
        }
    }

    void OnDestroy ()
	{
		EventTriggerListener.Get (confirmBtn.gameObject).onDown -= OnConfirm;
		EventTriggerListener.Get (cancelBtn.gameObject).onDown -= OnCancel;
		EventTriggerListener.Get (titleBtn.gameObject).onDown -= OnCancel;
	}

	void OnConfirm (GameObject go)
	{
		// The active cancel button marks the two-button form, which gets the confirm sound; the
		// one-button form gets the plain click.
		if (cancelBtn.gameObject.activeInHierarchy) {
			MonoSingleton<SoundManager>.GetInstance ().PlayUIConfirm ();
		} else {
			MonoSingleton<SoundManager>.GetInstance ().PlayUIClick ();
		}
		// Hiding before the callback lets the callback call Display again and leave the new
		// message visible.
		Hide ();
		if (_onConfirm != null)
			_onConfirm ();
	}

	void OnCancel (GameObject go)
	{
		MonoSingleton<SoundManager>.GetInstance ().PlayUIClick ();
		Hide ();
		if (_onCancel != null)
			_onCancel ();
	}

	public void Hide ()
	{
		gameObject.SetActive (false);
	}

    public void Display(string msg,Action confirmCallback, Action cancelCallback, string szConfirm = "", string szCancel = "",Action<string> hyperlinkCallback=null,bool hideTitle = false)
    {
        // Each call replaces all stored callbacks, so those from a message still on screen are
        // dropped.
        _onHyperlink = hyperlinkCallback;
        _onConfirm = confirmCallback;
		_onCancel = cancelCallback;
        textLabel.text = msg;
        confirmBtn.gameObject.SetActive(true);
        cancelBtn.gameObject.SetActive(true);
		titleBtn.gameObject.SetActive (!hideTitle);
		if (szConfirm != string.Empty) {
			confirmBtn.GetComponentInChildren<LocalText> ().key = szConfirm;
			confirmBtn.GetComponentInChildren<LocalText> ().Refresh ();
		} else {
			confirmBtn.GetComponentInChildren<LocalText> ().key = confirmLabel;
			confirmBtn.GetComponentInChildren<LocalText> ().Refresh ();
		}

        if (szCancel != string.Empty)
        {
            cancelBtn.GetComponentInChildren<LocalText>().key = szCancel;
            cancelBtn.GetComponentInChildren<LocalText>().Refresh();
        }
        else
        {
            cancelBtn.GetComponentInChildren<LocalText>().key = cancelLabel;
            cancelBtn.GetComponentInChildren<LocalText>().Refresh();
        }
        gameObject.SetActive(true);
	}

	/// <summary>
	/// In this one-button form the cancel callback is cleared, so a title press only closes the
	/// box.
	/// </summary>
	public void Display (string msg, Action confirmCallback, string szConfirm = "",Action<string> hyperlinkCallback=null,bool hideTitle = false)
	{
        _onHyperlink = hyperlinkCallback;
		_onConfirm = confirmCallback;
		_onCancel = null;
		textLabel.text = msg;
		confirmBtn.gameObject.SetActive (true);
		cancelBtn.gameObject.SetActive (false);
		titleBtn.gameObject.SetActive (!hideTitle);
		if (szConfirm != string.Empty) {
			confirmBtn.GetComponentInChildren<LocalText> ().key = szConfirm;
			confirmBtn.GetComponentInChildren<LocalText> ().Refresh ();
		} else {
			confirmBtn.GetComponentInChildren<LocalText> ().key = confirmLabel;
			confirmBtn.GetComponentInChildren<LocalText> ().Refresh ();
		}
		gameObject.SetActive (true);
	}
}
