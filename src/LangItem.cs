/*
 * Turns its own Button click into a call to OptionPanel.ChangeLang with this item, and lets
 * SetSelect tint its child Text with the panel's selected or normal language color.
 */
using UnityEngine;
using UnityEngine.UI;

public class LangItem : MonoBehaviour
{
    private Button button;

    void Awake()
    {
        button = GetComponent<Button>();
        if (button)
        {
            button.onClick.AddListener(OnClick);
        }
    }

    public void OnClick()
    {
        Panel<OptionPanel>.GetInstance().ChangeLang(this);
    }

    void OnDestroy()
    {
        if (button)
        {
            button.onClick.RemoveListener(OnClick);
        }
    }

    public void SetSelect(bool selected)
    {
        GetComponentInChildren<Text>().color = selected ? Panel<OptionPanel>.GetInstance().langSelectColor : Panel<OptionPanel>.GetInstance().langNormalColor;
    }
}
