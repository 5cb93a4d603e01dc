using UnityEngine;

/// <summary>
/// The best-score line: Break hides the line, shows the break effect and removes the object after
/// destroyTime seconds.
/// </summary>
public class RecordLine : MonoBehaviour
{
	public GameObject line;
	public GameObject breakParticle;
	public float destroyTime = 1f;

	public void Break()
	{
		line.SetActive(false);
		breakParticle.SetActive(true);
		Destroy(gameObject, destroyTime);
	}
}
