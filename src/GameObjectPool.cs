using UnityEngine;
using System.Collections.Generic;

public class GameObjectPool : Singleton<GameObjectPool>
{
	private Dictionary<int, List<GameObject>> used = new Dictionary<int, List<GameObject>>();
	private Dictionary<int, List<GameObject>> unused = new Dictionary<int, List<GameObject>>();

	/// <summary>
	/// Returns a pooled inactive object of obj when one exists, oldest first; otherwise it clones obj
	/// with its parent and transform. Each prefab has its own lists.
	/// </summary>
	public GameObject Use(GameObject obj)
	{
		int hashIdx = obj.GetHashCode();
		GameObject go = null;
		if (!unused.ContainsKey(hashIdx))
		{
			unused.Add(hashIdx, new List<GameObject>());
		}

		if (!used.ContainsKey(hashIdx))
		{
			used.Add(hashIdx, new List<GameObject>());
		}

		if (unused[hashIdx].Count > 0)
		{
			go = unused[hashIdx][0];
			unused[hashIdx].RemoveAt(0);
		}
		else
		{
			go = GameObject.Instantiate(obj);
			go.transform.parent = obj.transform.parent;
			go.transform.position = obj.transform.position;
			go.transform.localScale = obj.transform.localScale;
			go.transform.localRotation = obj.transform.localRotation;
		}

		go.SetActive(true);
		used[hashIdx].Add(go);
		return go;
	}

	/// <summary>
	/// Deactivates and unparents obj, and puts it on the free list of the prefab Use made it for.
	/// </summary>
	public void Reclaim(GameObject obj)
	{
		int hashIdx = 0;
		foreach (KeyValuePair<int, List<GameObject>> pair in used)
		{
			if (pair.Value.Contains(obj)) hashIdx = pair.Key;
		}
		obj.SetActive(false);
		obj.transform.parent = null;
		if (used.ContainsKey(hashIdx))
		{
			used[hashIdx].Remove(obj);
		}

		if (unused.ContainsKey(hashIdx))
		{
			unused[hashIdx].Add(obj);
		}
	}
}
