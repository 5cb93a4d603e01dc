/*
 * Starts hidden and deactivates itself when the close button is released; the ShowMap listener and
 * the button hook are added in Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
public class MapPanel : MonoBehaviour
{
	public Button close;
	void Awake ()
	{
		gameObject.SetActive (false);
		Singleton<GameEventSystem>.GetInstance ().AddEventListener (SystemEventType.ShowMap, OnShowMap);
		EventTriggerListener.Get (close.gameObject).onUp += OnHideMap;
	}

	void OnHideMap (GameObject go)
	{
		gameObject.SetActive (false);
	}

	void OnShowMap (GameEvent evt)
	{
	}

	void OnDestroy ()
	{
		Singleton<GameEventSystem>.GetInstance ().RemoveEventListener (SystemEventType.ShowMap, OnShowMap);
		EventTriggerListener.Get (close.gameObject).onUp -= OnHideMap;
	}

}
