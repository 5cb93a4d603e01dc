/*
 * Hides the target objects on Awake. Display then plays a sound and reveals them one at a time,
 * unitDelayTime seconds apart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SequenceDisplay : MonoBehaviour {
    public float unitDelayTime = 0.5f;
    public List<Transform> targets = new List<Transform>();

    void Awake() {
        for (int i = 0; i < targets.Count; i++) {
            targets[i].gameObject.SetActive(false);
        }
    }

    public void Display() {
        MonoSingleton<SoundManager>.GetInstance().PlaySound("Play_UI_Hidden", false, gameObject);
        StartCoroutine(_Display());
    }

    IEnumerator _Display() {
        for (int i = 0; i < targets.Count; i++) {
            targets[i].gameObject.SetActive(true);
            // For example, with 0.5 seconds and three targets, they appear at 0, 0.5 and 1 second.
            yield return new WaitForSeconds(unitDelayTime);
        }
    }
}
