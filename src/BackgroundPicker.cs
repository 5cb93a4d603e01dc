using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the background of the given scene type, backgrounds[sceneType], and hides the others.
/// </summary>
public class BackgroundPicker : MonoSingleton<BackgroundPicker>
{
	public List<GameObject> backgrounds = new List<GameObject>();
	private int current = -1;

	public void Change(int sceneType)
	{
		if (sceneType == current)
		{
			return;
		}
		current = sceneType;
		for (int i = 0; i < backgrounds.Count; i++)
		{
			backgrounds[i].SetActive(i == sceneType);
		}
	}
}
