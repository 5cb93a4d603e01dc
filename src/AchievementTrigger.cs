using UnityEngine;

//Used to Trigger Achievement Events;
public class AchievementTrigger : MonoBehaviour {
	public AchievementEvent fireOn;

	/// <summary>
	/// Passes this GameObject as the source that Progress overrides receive.
	/// </summary>
	public void Fire()
	{
		Singleton<AchievementManager>.GetInstance().TriggerEvent(fireOn, this.gameObject);
	}
}
