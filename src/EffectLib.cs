/*
 * Loads each effect prefab from Resources on demand, keeping any prototype already assigned, so
 * Load can be called repeatedly and only fills fields still null.
 */
using UnityEngine;

public class EffectLib : Singleton<EffectLib> {
	public GameObject greatPrototype;
	public GameObject lightPrototype;
	public GameObject oneScorePrototype;
	public GameObject fiveScorePrototype;
	public GameObject fiftyScorePrototype;

	public void Load()
	{
		if (greatPrototype == null)
		{
			// The great effect loads the English variant by a fixed suffix.
			greatPrototype = Resources.Load("Prefabs/Effect/Great_"+"en") as GameObject;
		}

		if (lightPrototype == null)
		{
			lightPrototype = Resources.Load ("Prefabs/Effect/Light") as GameObject;
		}

		if (oneScorePrototype == null)
		{
			oneScorePrototype = Resources.Load ("Prefabs/Effect/food+1") as GameObject;
		}

		if (fiveScorePrototype == null)
		{
			fiveScorePrototype = Resources.Load ("Prefabs/Effect/food+5") as GameObject;
		}

		if (fiftyScorePrototype == null)
		{
			fiftyScorePrototype = Resources.Load ("Prefabs/Effect/food+50") as GameObject;
		}
	}
}
