/*
 * Blinks the alpha of the first Outline among its children, on a timer of length rate that
 * restarts each time it expires.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageAlphaBlink : MonoBehaviour {
    public float rate = 1f;
    public float alphaFrom = 0f;
    public float alphaTo = 0.5f;
    private Counter duration;
    private Outline outline;
    

    void Start () {
        outline = this.GetComponentInChildren<Outline>();
        duration = new Counter(rate);
        duration.Clamp();
    }
    
    void Update () {
        if(outline){
            duration.Tick(Time.deltaTime);
            if(duration.IsExpired()){
                  duration.Reset();
            }

            // Sine goes negative in the second half, so with 0 and 0.5 the value spans -0.5 to
            // 0.5.
            outline.effectColor = new Color(outline.effectColor.r ,outline.effectColor.g, outline.effectColor.b , alphaFrom + (alphaTo - alphaFrom) * Mathf.Sin(duration.Percent() * 2 * Mathf.PI));
        }     
    }
}
