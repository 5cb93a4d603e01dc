/*
 * Keeps a UI Text showing the localized string for key, optionally using the shared font and a
 * size fitted to the text. Awake records the starting size, and Start subscribes to
 * language-change events and calls Refresh. Refresh sets the font and text, then runs Fit when
 * either auto-fit flag is set, and OnDestroy removes the subscription. Two small serializable
 * classes hold sprite tag and sprite mesh data.
 */
using UnityEngine;




using System;


[Serializable]

public class SpriteTagInfo {

	public int ID;

	public string name;

	public int index;

	public int Length;

	public Vector2 size = new Vector2(33f,33f);

	public int count = 1;

}

[Serializable]
public class ExSpriteInfo{
	public Vector3 textpos;
	public Vector3[] vertices;

	public Vector2[] uv;

	public int[] triangles;
}

[RequireComponent(typeof(UnityEngine.UI.Text))]
public class LocalText : MonoBehaviour 
{
	public string key;
	public bool autoFitX;
	public bool autoFitY;
	public string prefix = string.Empty;
	public bool autoFont = true;

	private bool overlay;

	private Vector2 originalSize;
	private float originalW;
	private float originalH;

	void Awake()
	{
		UnityEngine.UI.Text text = GetComponent<UnityEngine.UI.Text>();
		originalW = text.rectTransform.sizeDelta.x;
		originalH = text.rectTransform.sizeDelta.y;
		// sizeDelta is what Fit writes back, while rect.size is the laid-out size used as the
		// measuring box; the two differ when anchors stretch.
		originalSize = text.rectTransform.rect.size;

		overlay = GetComponentInParent<Canvas>().renderMode == RenderMode.ScreenSpaceOverlay;
	}

	public void Fit()
	{
		TextGenerator generator = new TextGenerator();
		TextGenerationSettings settigns = GetComponent<UnityEngine.UI.Text>().GetGenerationSettings(originalSize);
		// Preferred size is measured inside the original box, padded by 5 units, then scaled by
		// 900/Screen.width. At 1800 pixels wide, a preferred width of 195 becomes (195+5)*0.5 =
		// 100. Axes that are not auto-fitted keep their Awake sizeDelta unscaled.
		float width = autoFitX?generator.GetPreferredWidth(GetComponent<UnityEngine.UI.Text>().text,settigns)+5f:originalW;
		float height = autoFitY?generator.GetPreferredHeight(GetComponent<UnityEngine.UI.Text>().text,settigns)+5f:originalH;
		float flex = 900f/Screen.width;

		if(autoFitX)
		{
			width *=flex;
		}

		if(autoFitY)
		{
			height *=flex;
		}

		GetComponent<UnityEngine.UI.Text>().rectTransform.sizeDelta = new Vector2(width,height);
	}

	void Start()
	{
		Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.LanguageChange,OnLangChange);
		Refresh();
	}

	public void Refresh()
	{
		if(autoFont){
			GetComponent<UnityEngine.UI.Text>().font = Singleton<TextManager>.GetInstance().font;
		}
		// With no key the current text is left as it is. prefix is appended after the looked-up
		// text, and Thai text is passed through ThaiFontAdjuster first.
		if(key !=null && key !=string.Empty) {
			if(Singleton<TextManager>.GetInstance().prefix == "th"){
				GetComponent<UnityEngine.UI.Text>().text = ThaiFontAdjuster.Adjust(Singleton<TextManager>.GetInstance().GetText(key)) +prefix;
			}else{
				GetComponent<UnityEngine.UI.Text>().text = Singleton<TextManager>.GetInstance().GetText(key) +prefix;
			}
		}
		if(autoFitX || autoFitY)Fit();
	}

	void OnDestroy()
	{
		Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.LanguageChange,OnLangChange);
	}
	
	private void OnLangChange(GameEvent evt)
	{
		Refresh();
	}
}
