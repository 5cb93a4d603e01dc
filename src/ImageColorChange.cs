/*
 * Animates a UI Image's color after Change. Each cycle of time / circleTime seconds lerps from
 * "from" to "to", or walks the colors list segment by segment. After circleTime cycles, the
 * animation stops and OnComplete runs. ChangeTo sets the color for a fraction directly, and Revert
 * restores the first color and stops.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;

public class ImageColorChange : MonoBehaviour {
    public Image render;
    public Color from = Color.red;
    public Color to = Color.white;
    public float time = 0.5f;
    public int circleTime = 1;
    public List<Color> colors = new List<Color>();
    public List<EventDelegate> OnComplete = new List<EventDelegate>();
    private Counter duration;
    private bool inAnimation;
    int currentCircle;
    void Start () {        
        Init();
    }

    void Init(){
        // Non-positive counts become 1, so the division below never divides by zero. E.g. time 0.5
        // and circleTime 2 give 0.25-second cycles.
        circleTime = circleTime <= 0 ? 1 : circleTime;
        duration = new Counter(time / circleTime);
        duration.Clamp();
    }

    void OnEnable(){
        Init();
    }

    public void Refresh(){
        if(render == null){
            render = this.GetComponentInChildren<Image>();
            if(render){
                render.color = Color.white;
            }
        }
    }

    public void Change(){
        // Ignored while an animation runs or before Init has built the timer.
        if(!inAnimation && duration != null){
            duration.Reset();
            inAnimation = true;
            if(render == null){
                render = this.GetComponentInChildren<Image>();
            }
            currentCircle = circleTime;
        }            
    }

    public void ChangeTo(float percent){
        if(render){
            // With more than two colors, percent is split into Count-1 segments, and the Min keeps
            // percent 1 on the last one. E.g. 3 colors and percent 0.75 give interval 2 and offset
            // 1, lerping colors[1] to colors[2] at 0.5.
            int interval = colors.Count > 2 ? colors.Count - 1 : 1;
            int offset = Mathf.Min((int)(percent * interval), interval - 1);
            if(colors.Count > 2){
                render.color = Color.Lerp(colors[offset],colors[offset + 1],percent * interval - offset);
            }else{
                render.color = Color.Lerp(from , to , percent);
            }            
        }
    }

    public void Stop(){
        if(inAnimation){
            inAnimation = false;
            duration.Reset();
        }
    }

    public void Revert(){
        if(render){
            render.color = colors.Count > 0 ? colors[0] : from;
        }                
        Stop();
    }

    void Update () {
        if(inAnimation && render){
            duration.Tick(Time.deltaTime);
            if(colors.Count < 2){
                render.color = Color.Lerp(from , to , duration.Percent());
            }else{
                float per = duration.length / (colors.Count - 1);
                // offset picks the segment from elapsed time and reaches Count-1 only at the very
                // end, when the color is left unchanged.
                int offset = (int)(duration.duration / per);
                if(offset < colors.Count - 1){
                   float lp = (duration.duration % per) / per;
                   render.color = Color.Lerp(colors[offset], colors[offset + 1], lp);
                }                
            }
            if(duration.IsExpired()){
                  currentCircle -= 1;
                  duration.Reset();
                  if(currentCircle == 0){
                    inAnimation = false;
                    EventDelegate.Execute(OnComplete);
                  }                             
            }
        }     
    }
}
