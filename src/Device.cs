/*
 * Base class for interactive objects that have child Sticker components. Awake moves every child
 * sticker to the "OnlySticker" layer and records Body's scale. Subclasses call RegisterSticker
 * from Start to subscribe OnSticked and OnUnsticked to stickable stickers. OnSticked restores
 * Body's scale, plays a sound, and punches Body after the end of the frame. Enter and Leave keep a
 * count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Device : CopyableBase
{
	int cnt;
	Vector3 originalScale;
	WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();

	public virtual void AddFootPrint(GameObject fp)
	{
	}

	public void Enter()
	{
		var hsv = GetComponentInChildren<_2dxFX_HSV>();
		if(hsv)
		{
			hsv._ValueBrightness = 1.1f;
			hsv.ActiveChange = true;
		}
		cnt++;
	}

	public virtual void Shake()
	{
		MonoSingleton<SoundManager>.GetInstance().TriggerLight();
	}

	public void Leave()
	{
		// Brightness returns to normal only when this Leave balances every earlier Enter.
		cnt--;
		if(cnt == 0)
		{
			var hsv = GetComponentInChildren<_2dxFX_HSV>();
			if(hsv)
			{
				hsv._ValueBrightness = 1;
				hsv.ActiveChange = true;
			}
		}
	}

	public virtual void RegisterSticker()
	{
		var stickers = GetComponentsInChildren<Sticker>();
		if(stickers != null)
		{
			for(int i = 0; i < stickers.Length; i++)
			{
				if(stickers[i].canStick)
				{
					// Delegates target the methods by name on this object, so subclass overrides
					// such as Bob.OnSticked are the ones run.
					stickers[i].OnSticked.Add(new EventDelegate(this, "OnSticked"));
					stickers[i].OnUnSticked.Add(new EventDelegate(this, "OnUnsticked"));
				}
			}
		}
	}

	void Awake()
	{
		var body = transform.Find("Body");
		if(body)
		{
			originalScale = body.transform.localScale;
		}

		var stickers = GetComponentsInChildren<Sticker>();
		if(stickers != null)
		{
			for(int i = 0; i < stickers.Length; i++)
			{
				stickers[i].gameObject.layer = LayerMask.NameToLayer("OnlySticker");
			}
		}
	}

	public IEnumerator _Punch(GameObject target)
	{
		yield return endOfFrame;
		
		this.Shake();
		
		iTween.PunchScale(target.gameObject, new Vector3(0.2f, 0.2f, 0), 1);
	}

	public virtual void OnUnsticked()
	{
	}

	public string SE_on_sticked;
	public virtual void OnSticked()
	{
		var body = transform.Find("Body");
		if(body)
		{
			// Stops any running tween and restores the saved scale so repeated sticks do not
			// compound the punch.
			iTween.Stop(body.gameObject);
			body.transform.localScale = originalScale;
			
			MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_on_sticked, false, gameObject);
			
			StartCoroutine(_Punch(body.gameObject));
		}
	}
}
