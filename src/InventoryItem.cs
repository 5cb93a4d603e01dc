/*
 * Only holds a level Text and an icon Image for other code to fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryItem : MonoBehaviour {

    public Text level;
    public Image icon;
}
