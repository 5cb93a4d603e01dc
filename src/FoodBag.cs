/*
 * Drives the child animator's Break flag and Shake trigger.
 */
using UnityEngine;

public class FoodBag : MonoBehaviour
{
    public void Break()
    {
        GetComponentInChildren<Animator>().SetBool("Break", true);
    }

    public void Shake()
    {
        GetComponentInChildren<Animator>().SetTrigger("Shake");
    }

    void Update()
    {
    }
}
