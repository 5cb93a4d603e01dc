/*
 * Shows tiredness warnings from player energy every frame. The normal state shows while energy is
 * above the toggle cost and at or below the warning line, fading in as energy drops. The exhaust
 * state follows isExhaust.
 */
using UnityEngine;
using UnityEngine.UI;
public class TiredPanel : MonoBehaviour
{
    public Image normalState;
    public Image exhaustState;
    Color32 originalColor;
    void Start()
    {
        normalState.gameObject.SetActive(false);
        exhaustState.gameObject.SetActive(false);
        // The starting color is kept so only the alpha changes.
        originalColor = normalState.color;
    }

    void Update()
    {
        normalState.gameObject.SetActive(Player.GetInstance().energy <= Player.GetInstance().lowEnergyWarningLine && Player.GetInstance().energy > Player.GetInstance().consumeEnergyOnToggle);
        exhaustState.gameObject.SetActive(Player.GetInstance().isExhaust);
        if (normalState.gameObject.activeInHierarchy)
        {
           // Alpha goes from 0 at the warning line up toward full at the toggle cost. With line
           // 50, toggle 10 and energy 30, it is 20/40 = 0.5.
           float percent = (float)(Player.GetInstance().lowEnergyWarningLine - Player.GetInstance().energy) / (float)(Player.GetInstance().lowEnergyWarningLine - Player.GetInstance().consumeEnergyOnToggle);
           // At the warning line the percent is 0, so the image is fully transparent.
           normalState.color = new Color32(originalColor.r, originalColor.g, originalColor.b,(byte)(255 * percent));
        }
    }
}
