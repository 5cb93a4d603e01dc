/*
 * Switches between the open and closed eye objects and runs the animator only while open.
 */
using UnityEngine;

public class Eye : MonoBehaviour {
    public GameObject close;
    public GameObject open;
    public Animator anim;
    public void Close()
    {
        anim.enabled = false;
        close.SetActive(true);
        open.SetActive(false);
    }
    public void Open()
    {
        anim.enabled = true;
        close.SetActive(false);
        open.SetActive(true);
    }
}
