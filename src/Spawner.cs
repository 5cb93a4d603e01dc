using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spawns its prefab as a child at its own place, keeping at most maxExistCount alive.
/// </summary>
public class Spawner : MonoBehaviour
{
	public GameObject prefab;
	public int maxExistCount = 1;
	private List<GameObject> spawned = new List<GameObject>();

	/// <summary>
	/// Forgets the spawned objects that were destroyed since, so they no longer count.
	/// </summary>
	public void Check()
	{
		for (int i = spawned.Count - 1; i >= 0; i--)
		{
			if (spawned[i] == null)
			{
				spawned.RemoveAt(i);
			}
		}
	}

	public GameObject ExcuteImmediately()
	{
		if (spawned.Count >= maxExistCount)
		{
			return null;
		}
		GameObject obj = Instantiate(prefab, transform);
		obj.transform.position = transform.position;
		obj.transform.rotation = transform.rotation;
		spawned.Add(obj);
		return obj;
	}
}
