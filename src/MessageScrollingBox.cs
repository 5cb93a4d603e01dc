/*
 * A singleton modal message box with a title, scrolling body text, a confirm button and an
 * optional cancel button. Display stores the callbacks, sets the texts and button label keys,
 * shows the box and scrolls the body to the top. A button press plays a sound, hides the box, then
 * runs the stored callback. Init must run first, since it records the default label keys.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MessageScrollingBox : MonoSingleton<MessageScrollingBox>
{
	public Text titleLabel;

	public Text textLabel;

	public Button confirmBtn;

	public Button cancelBtn;

	public ScrollRect scrollRect;

	private Action _onConfirm;

	private Action _onCancel;

	private Action<string> _onHyperlink;

	/// <summary>
	/// Default key captured in Init; an empty szConfirm restores it, so a custom label doesn't
	/// carry over to later calls.
	/// </summary>
	private string confirmLabel;

	private string cancelLabel;

	public override void Init()
	{
		base.Init();
		// Bound to pointer down, so the action fires on press rather than release.
		EventTriggerListener.Get(confirmBtn.gameObject).onDown += OnConfirm;
		EventTriggerListener.Get(cancelBtn.gameObject).onDown += OnCancel;
		confirmLabel = confirmBtn.GetComponentInChildren<LocalText>().key;
		cancelLabel = cancelBtn.GetComponentInChildren<LocalText>().key;
		if (textLabel && textLabel.GetComponent<ExText>())
		{
			textLabel.GetComponent<ExText>().onHrefClick.AddListener(OnHrefClick);
		}
		Hide();
	}

	private void OnHrefClick(string id)
	{
		if (_onHyperlink != null)
		{
			_onHyperlink(id);
		}
	}

	private void OnDestroy()
	{
		EventTriggerListener.Get(confirmBtn.gameObject).onDown -= OnConfirm;
		EventTriggerListener.Get(cancelBtn.gameObject).onDown -= OnCancel;
	}

	private void OnConfirm(GameObject go)
	{
		// A visible cancel button means the two-button variant is showing, which gets the confirm
		// sound; the single-button variant plays the plain click.
		if (cancelBtn.gameObject.activeInHierarchy)
		{
			MonoSingleton<SoundManager>.GetInstance().PlayUIConfirm();
		}
		else
		{
			MonoSingleton<SoundManager>.GetInstance().PlayUIClick();
		}
		// Hiding before the callback lets the callback call Display again and leave the new
		// message visible.
		Hide();
		if (_onConfirm != null)
		{
			_onConfirm();
		}
	}

	private void OnCancel(GameObject go)
	{
		MonoSingleton<SoundManager>.GetInstance().PlayUIClick();
		Hide();
		if (_onCancel != null)
		{
			_onCancel();
		}
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}

	public void Display(string title, string msg, Action confirmCallback, Action cancelCallback, string szConfirm = "", string szCancel = "", Action<string> hyperlinkCallback = null)
	{
		_onHyperlink = hyperlinkCallback;
		_onConfirm = confirmCallback;
		_onCancel = cancelCallback;
		titleLabel.text = title;
		textLabel.text = msg;
		confirmBtn.gameObject.SetActive(true);
		cancelBtn.gameObject.SetActive(true);
		if (szConfirm != string.Empty)
		{
			confirmBtn.GetComponentInChildren<LocalText>().key = szConfirm;
			confirmBtn.GetComponentInChildren<LocalText>().Refresh();
		}
		else
		{
			confirmBtn.GetComponentInChildren<LocalText>().key = confirmLabel;
			confirmBtn.GetComponentInChildren<LocalText>().Refresh();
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
		// The box is activated before fitting the text; verticalNormalizedPosition 1 is the top,
		// and the canvas updates around it apply the layout.
		base.gameObject.SetActive(true);
		textLabel.GetComponent<LocalText>().Fit();
		Canvas.ForceUpdateCanvases();
		scrollRect.verticalNormalizedPosition = 1f;
		Canvas.ForceUpdateCanvases();
	}

	public void Display(string title, string msg, Action confirmCallback, string szConfirm = "", Action<string> hyperlinkCallback = null)
	{
		_onHyperlink = hyperlinkCallback;
		_onConfirm = confirmCallback;
		// Drops any cancel callback left from an earlier two-button call.
		_onCancel = null;
		titleLabel.text = title;
		textLabel.text = msg;
		confirmBtn.gameObject.SetActive(true);
		cancelBtn.gameObject.SetActive(false);
		if (szConfirm != string.Empty)
		{
			confirmBtn.GetComponentInChildren<LocalText>().key = szConfirm;
			confirmBtn.GetComponentInChildren<LocalText>().Refresh();
		}
		else
		{
			confirmBtn.GetComponentInChildren<LocalText>().key = confirmLabel;
			confirmBtn.GetComponentInChildren<LocalText>().Refresh();
		}
		base.gameObject.SetActive(true);
		textLabel.GetComponent<LocalText>().Fit();
		Canvas.ForceUpdateCanvases();
		scrollRect.verticalNormalizedPosition = 1f;
		Canvas.ForceUpdateCanvases();
	}
}
