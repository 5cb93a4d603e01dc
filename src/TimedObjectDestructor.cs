using UnityEngine;

/// <summary>
/// Destroys its object timeOut seconds after it wakes.
/// </summary>
public class TimedObjectDestructor : MonoBehaviour
{
	public float timeOut = 1.0f;

	void Awake()
	{
		Destroy(gameObject, timeOut);
	}
}
