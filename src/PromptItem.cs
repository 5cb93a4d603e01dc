/*
 * Fills one achievement prompt row. Grade -1 shows the book icon and -2 the DLC icon. A name
 * longer than 12 characters gets a 99-unit-tall label instead of 66.
 */
using UnityEngine;
using UnityEngine.UI;

public class PromptItem : MonoBehaviour
{
    public AchievementGrade grade;
    public Text nameLabel;
    public Image bookIcon;
    public Image dlcIcon;
    public void SetData(string name,int g)
    {
        grade.SetGrade(g);
        if (bookIcon)
        {
            bookIcon.gameObject.SetActive(g == -1);
        }
        if (dlcIcon)
        {
            dlcIcon.gameObject.SetActive(g == -2);
        }
        nameLabel.text = name;
        nameLabel.GetComponent<RectTransform>().sizeDelta = new Vector2(nameLabel.GetComponent<RectTransform>().sizeDelta.x, name.Length > 12 ? 99 : 66);
    }
}
