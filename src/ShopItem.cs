/*
 * Holds the widgets for one shop row, plus the PowerUpItem it sells, which the shop sets in code.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour
{
    public Text cost;
    public Text nameLabel;
    public Text descLabel;
    public Image icon;
    public Button button;
    public Text maxLabel;
    public Image costIcon;
    public PowerUpStar stars;
    [HideInInspector]
    public PowerUpItem data;
}
