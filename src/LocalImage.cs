/*
 * Activates only the child named after the current UI art prefix, or the "en" child when none
 * matches.
 */
using UnityEngine;

public class LocalImage : MonoBehaviour 
{
	void Start()
	{
		string key = Singleton<TextManager>.GetInstance().ui_resource_prefix;
		if(!transform.Find(key))key = "en";
		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild(i).gameObject.SetActive(transform.GetChild(i).name == key);
		}
	}
}
