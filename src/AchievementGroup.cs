/*
 * A component holding a serializable list of Achievement entries, which starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AchievementGroup : MonoBehaviour
{
	public List<Achievement> achievements = new List<Achievement>();

}
