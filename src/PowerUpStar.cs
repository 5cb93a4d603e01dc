/*
 * Draws a power-up's star row. Star i is visible when i <= max, and its "active" child is lit when
 * i <= actived. A max of -1 therefore hides every star.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class PowerUpStar : MonoBehaviour
{
    public List<GameObject> stars = new List<GameObject>();

    public void SetStar(int max,int actived)
    {
        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].gameObject.SetActive(i <= max);
            stars[i].transform.Find("active").gameObject.SetActive(i <= actived);
        }
    }

}
