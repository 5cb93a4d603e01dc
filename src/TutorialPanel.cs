/*
 * Drives the tutorial hand. The Tutorial_Hands clip is frozen at speed 0 and moved only by
 * SetProgress. Tap, Swipe, Loop and UnTap switch between the tap and untap objects and set the
 * untap Animator's "Swipe" and "Loop" bools.
 */
using UnityEngine;
using UnityEngine.UI;
public class TutorialPanel : Panel<TutorialPanel>
{
    public Animation tutorialAnimation;
    public GameObject tapState;
    public GameObject untapState;
 
    public override void Init()
    {
        base.Init();
        gameObject.SetActive(false);
        tutorialAnimation["Tutorial_Hands"].speed = 0;
        UnTap();
    }

    public void SetProgress(float percent)
    {
        // A percent of 0.5 puts the clip at half its length.
        tutorialAnimation["Tutorial_Hands"].time = tutorialAnimation["Tutorial_Hands"].length * percent;
    }

    public void Swipe()
    {
        tapState.gameObject.SetActive(false);
        untapState.gameObject.SetActive(true);
        untapState.GetComponent<Animator>().SetBool("Swipe", true);
    }

    public void Tap()
    {
        tapState.gameObject.SetActive(true);
        untapState.gameObject.SetActive(false);
    }

    public void Loop()
    {
        tapState.gameObject.SetActive(false);
        untapState.gameObject.SetActive(true);
        untapState.GetComponent<Animator>().SetBool("Loop",true);
    }

    public void UnTap()
    {
        tapState.gameObject.SetActive(false);
        untapState.gameObject.SetActive(true);
        // Init has just deactivated the panel, so this check skips the Animator when UnTap runs
        // there.
        if(untapState.activeInHierarchy)
        {
            untapState.GetComponent<Animator>().SetBool("Loop", false);
        }
       
    }
}
