/*
 * Subscribes to one GameEventType on the singleton event system and runs the OnHappened delegates
 * when that event fires, either at once or after a delay. Start subscribes when listenOnAwake is
 * set, and OnDestroy unsubscribes. Activate and UnActivate may also be called directly. With a
 * delay, each event adds to a counter and restarts the timer, and Update runs the list once per
 * counted event when the timer expires.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameEventListener : CopyableBase {

    public GameEventType listenOn;
    public float delayExcute = 0f;
    private bool happened;
    private float timeStamp;
    private int happenTimes;
    public bool listenOnAwake = true;
    public List<EventDelegate> OnHappened = new List<EventDelegate>();

    void Start() {
        if (listenOnAwake) {
            Activate();
        }
    }

    /// <summary>
    /// Copies only listenOn, listenOnAwake and delayExcute. The counters and the OnHappened list
    /// stay as they are.
    /// </summary>
    public override void Copy(CopyableBase copy) {
        base.Copy(copy);
        if (copy) {
            GameEventListener listener = copy.GetComponent<GameEventListener>();
            if (listener) {
                this.listenOn = listener.listenOn;
                this.listenOnAwake = listener.listenOnAwake;
                this.delayExcute = listener.delayExcute;
            }
        }
    }

    public void Activate() {
        if (listenOn != GameEventType.None) {
            // The event system drops an existing identical listener before adding, so calling
            // Activate twice still gives a single callback.
            Singleton<GameEventSystem>.GetInstance().AddEventListener(listenOn, OnHappen);
        }
    }

    public void UnActivate() {
        if (listenOn != GameEventType.None) {
            Singleton<GameEventSystem>.GetInstance().RemoveEventListener(listenOn, OnHappen);
        }
    }

    private void OnDestroy() {
        UnActivate();
    }

    private void Update() {
        if (happened) {
            if (delayExcute > 0f) {
                timeStamp -= Time.deltaTime;
                if (timeStamp <= 0) {
                    // For example, three events within the delay run OnHappened three times back
                    // to back once the timer, restarted by the last event, runs out.
                    while (happenTimes > 0) {
                        happenTimes--;
                        EventDelegate.Execute(OnHappened);
                    }
                    timeStamp = delayExcute;
                    happened = false;
                }
            }
        }
    }

    private void OnHappen(GameEvent evt) {
        Debug.Log("Listen Event " + listenOn);
        if (delayExcute == 0f) {
            EventDelegate.Execute(OnHappened);
        } else {
            happened = true;
            happenTimes++;
            timeStamp = delayExcute;
        }
    }
}
