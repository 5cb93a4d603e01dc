/*
 * Shows one progress marker as finished or unfinished. Without anim the state applies at once.
 * With anim the marker shows unfinished for one second, then switches to finished and fires the
 * Animator's "Finished" trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProgressItem : MonoBehaviour
{
    public GameObject finishState;
    public GameObject unfinishState;

    void Awake()
    {
        // The Animator stays off until _DelayAnim turns it on, and Finish without anim turns it
        // off again.
        if(GetComponent<Animator>())
        {
            GetComponent<Animator>().enabled = false;
        }
    }

    IEnumerator _DelayAnim()
    {
        yield return new WaitForSeconds(1f);
        finishState.gameObject.SetActive(true);
        unfinishState.gameObject.SetActive(false);
        if (GetComponent<Animator>())
        {
            GetComponent<Animator>().enabled = true;
            GetComponent<Animator>().SetTrigger("Finished");
        }
    }

    public void Finish(bool state,bool anim)
    {
        if(!anim)    
        {
            if (GetComponent<Animator>())
            {
                GetComponent<Animator>().enabled = false;
            }
            finishState.gameObject.SetActive(state);
            unfinishState.gameObject.SetActive(!state);
        }
        else
        {
            // The animated path always ends finished, whatever state is passed in.
            finishState.gameObject.SetActive(false);
            unfinishState.gameObject.SetActive(true);
            StartCoroutine(_DelayAnim());
        }
    }
}
