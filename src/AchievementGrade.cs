using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grade badge of an achievement row: the child for the grade shows, every other one hides (a
/// negative grade, a story or DLC unlock or a locked achievement, shows none).
/// </summary>
public class AchievementGrade : MonoBehaviour
{
    public List<GameObject> grades = new List<GameObject>();

    public void SetGrade(int grade)
    {
        for (int i = 0; i < grades.Count; i++)
        {
            grades[i].SetActive(i == grade);
        }
    }
}
