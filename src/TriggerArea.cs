/*
 * Runs editor-assigned event lists as Header colliders on the chosen layers enter, leave or get
 * locked onto by the Player. Each Header inside is tracked in headersOnInteractive. Two Headers
 * inside count as fully entered, and the area emptying after that counts as fully left. With
 * onlyExcuteOnce, the area disables itself once no later list in the order entered, stuck in,
 * fully entered, left, fully left has any delegates. Each area registers with TriggerManager in
 * Start so it can be re-enabled later.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerArea : MonoBehaviour
{
    public List<EventDelegate> OnEntered = new List<EventDelegate>();
    public List<EventDelegate> OnLeaved = new List<EventDelegate>();
    public List<EventDelegate> OnPlayerFullyEntered = new List<EventDelegate>();
    public List<EventDelegate> OnPlayerFullyLeaved = new List<EventDelegate>();
    public List<EventDelegate> OnPlayerStickedIn = new List<EventDelegate>();

    public bool onlyExcuteOnce = true;
    public bool eachHeadFireStickEvent = false;
    public LayerMask interactiveLayer;

    private bool fullyEntered = false;
    private Header stickedHead;

    private List<EventDelegate>[] callbacks;
    private List<Header> headersOnInteractive = new List<Header>();

    // Use this for initialization
    void Start()
    {
        TriggerManager.GetInstance().RegisterTrigger(this);
        // The order matters because HasNextEvent scans from an index to the end of this array:
        // indices 0 to 4 are entered, stuck in, fully entered, left and fully left.
        callbacks = new List<EventDelegate>[] { OnEntered, OnPlayerStickedIn, OnPlayerFullyEntered, OnLeaved, OnPlayerFullyLeaved };
    }

    public void OutputMessage()
    {
        Debug.Log("Trigged");
    }

    /// <summary>
    /// Stay also routes to ProcessEnter, so an overlapping Header is picked up on any physics step;
    /// the Contains check stops it from being counted twice.
    /// </summary>
    private void OnTriggerStay2D(Collider2D collider)
    {

        if (!gameObject.activeSelf)
            return;
        if (!base.enabled)
            return;

        // This tests one bit of the layer mask: a collider on layer 8 checks bit 1 << 8 = 256.
        if ((interactiveLayer & 1 << collider.gameObject.layer) != 0)
        {
            ProcessEnter(collider);
        }
    }

    private void OnTriggerEnter2D(UnityEngine.Collider2D collider)
    {
        if (!gameObject.activeSelf)
            return;
        if (!base.enabled)
            return;

        if ((interactiveLayer & 1 << collider.gameObject.layer) != 0)
            ProcessEnter(collider);
    }

    private void ProcessEnter(Collider2D collider)
    {
        // Only a Header not yet in the list counts, and nothing happens while the Player is
        // disabled.
        if (collider.GetComponent<Header>() && !Player.GetInstance().disabled && !headersOnInteractive.Contains(collider.GetComponent<Header>()))
        {
            headersOnInteractive.Add(collider.GetComponent<Header>());

            EventDelegate.Execute(OnEntered);
            if (onlyExcuteOnce)
                if (!HasNextEvent(1))
                    Disable();

            // Example: the first Header to enter fires only OnEntered; the second fires OnEntered
            // and then OnPlayerFullyEntered.
            if (headersOnInteractive.Count == 2)
            {
                EventDelegate.Execute(OnPlayerFullyEntered);
                fullyEntered = true;
                if (onlyExcuteOnce)
                    if (!HasNextEvent(3))
                        Disable();
            }
        }
    }

    public void Enable()
    {
        gameObject.SetActive(true);
        gameObject.GetComponent<Collider2D>().enabled = true;
    }

    public void Disable()
    {
        gameObject.SetActive(false);
        gameObject.GetComponent<Collider2D>().enabled = false;
    }

    /// <summary>
    /// Returns true when any list from index to the end has a delegate. For example, after
    /// entering, index 1 checks the four remaining lists.
    /// </summary>
    private bool HasNextEvent(int index)
    {
        for (int i = index; i < callbacks.Length; i++)
        {
            if (callbacks[i].Count > 0)
            {
                return true;
            }
        }
        return false;
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        if (!gameObject.activeSelf)
            return;
        if (!base.enabled)
            return;

        if ((interactiveLayer & 1 << collider.gameObject.layer) != 0)
            if (collider.GetComponent<Header>() && !Player.GetInstance().disabled && headersOnInteractive.Contains(collider.GetComponent<Header>()))
            {
                headersOnInteractive.Remove(collider.GetComponent<Header>());

                EventDelegate.Execute(OnLeaved);
                Debug.Log("Trigger::Leaved");

                if (onlyExcuteOnce)
                    if (!HasNextEvent(4))
                        Disable();


                // Fully left requires that the area was fully entered. It also clears stickedHead
                // so a later lock can fire OnPlayerStickedIn again, and under onlyExcuteOnce it
                // disables the area regardless of remaining lists.
                if (headersOnInteractive.Count == 0 && fullyEntered)
                {
                    EventDelegate.Execute(OnPlayerFullyLeaved);

                    Debug.Log("Trigger::Fully Leaved");

                    fullyEntered = false;
                    stickedHead = null;
                    if (onlyExcuteOnce)
                        Disable();
                }
            }
    }

    void Update()
    {
        if (headersOnInteractive.Count > 0)
        {
            List<Header> list = new List<Header>(headersOnInteractive.ToArray());
            for (int i = 0; i < list.Count; i++)
            {
                // The stick event fires only for the Header the Player currently has locked.
                Header target = Player.GetInstance().GetLockedHeader<Header>();
                if (target == list[i])
                {
                    // With eachHeadFireStickEvent, every switch of the lock to a different Header
                    // inside fires again. Otherwise it fires once until the full-leave reset
                    // clears stickedHead.
                    if (eachHeadFireStickEvent && stickedHead != list[i])
                    {
                        EventDelegate.Execute(OnPlayerStickedIn);
                        Debug.Log("Trigger::Sticked In");

                        if (onlyExcuteOnce)
                            if (!HasNextEvent(2))
                                Disable();
                    }
                    if (!eachHeadFireStickEvent && stickedHead == null)
                    {
                        EventDelegate.Execute(OnPlayerStickedIn);
                        Debug.Log("Trigger::Sticked In");

                        if (onlyExcuteOnce)
                            if (!HasNextEvent(2))
                                Disable();
                    }
                    stickedHead = list[i];

                }
            }
        }
    }

    private void OnDrawGizmos()
    {

    }

    private void OnDrawGizmosSelected()
    {

    }
}
