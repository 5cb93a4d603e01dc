/*
 * Jolts the object around the position it had when Excute was called, in steps of duration / times
 * seconds. Each step picks a random target distance away and eases toward it, and the object
 * returns to its start at the end.
 */
using UnityEngine;

public class Shake : MonoBehaviour {
    public float distance = 1f;    
    public int times = 3;
    public bool horizontal = true;
    public bool vertical = true;
    public float duration;
    private Counter counter;
    private int currentTime;
    private int totalTime;
    Vector3 originalPos;
    Vector3 targetPos;

    public void Excute(){
        // times must be positive; zero makes the step length infinite or NaN.
        counter = new Counter(this.duration / times);
        // Starts expired, so the first Update already picks the first jolt's target.
        counter.duration = counter.length;
        currentTime = 0;
        totalTime = times;
        originalPos = this.transform.position;
        targetPos = originalPos;
    }

    void Update () {
        if(counter != null && currentTime <= totalTime){
            counter.Tick(Time.deltaTime);
            if(counter.IsExpired()){
                counter.Reset();
                float angle = 0;
                // Horizontal alone picks left or right, vertical alone picks up or down, and both
                // pick any angle. Neither leaves angle 0, which is a rightward jolt.
                if(horizontal){
                    angle = Random.Range(0f, 1f) < 0.5 ? 180 : 0;
                }
                if(vertical){
                    angle = Random.Range(0f, 1f) < 0.5 ? 270 : 90;
                }
                if(horizontal && vertical){
                    angle = Random.Range(0f , 360f);
                }
                Vector3 direction = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) , Mathf.Sin(angle * Mathf.Deg2Rad) , 0);   
                targetPos = originalPos + direction * distance;             
                currentTime += 1;
                // After the last jolt the object snaps back to its start.
                if(currentTime > totalTime){
                    this.transform.position = originalPos;
                }
            }else{
                // Lerping from the current position closes part of the remaining gap each frame,
                // by the step's growing percent.
                this.transform.position = Vector3.Lerp(this.transform.position , targetPos , counter.Percent());
            }            
        }        
    }
}
