using UnityEngine;
using System.Collections;

/// <summary>
/// A one-use step: breakTime seconds after it is stepped on it breaks and is gone.
/// </summary>
public class StepAreaEntity : MonoBehaviour
{
	public float breakTime = 0.5f;

	public void Step()
	{
		StartCoroutine(_Break());
	}

	IEnumerator _Break()
	{
		yield return new WaitForSeconds(breakTime);
		gameObject.SetActive(false);
	}
}
