/*
 * Animates a mesh's _FillPhase shader property through a MaterialPropertyBlock after Change,
 * running circleTime cycles of time / circleTime seconds each, then stopping and running
 * OnComplete. Only the final cycle drives the fill, from 0 up to phase.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshColorChange : MonoBehaviour {
    public MeshRenderer render;
    public float time = 0.5f;
    public float phase = 0.5f;
    public int circleTime = 1;
    public List<EventDelegate> OnComplete = new List<EventDelegate>();
    private Counter duration;
    private bool inAnimation;
    int currentCircle;
    MaterialPropertyBlock mpb;
    void Start () {        
        Init();
    }

    void Init(){
        circleTime = circleTime <= 0 ? 1 : circleTime;
        duration = new Counter(time / circleTime);
        duration.Clamp();
        // The block is recreated on Start and on every OnEnable, dropping any values staged in the
        // old one.
        mpb = new MaterialPropertyBlock();
    }

    void OnEnable(){
        Init();
    }

    void OnDestroy(){
        OnComplete.Clear();
    }

    public void Refresh(){
        if(render == null){
            render = this.GetComponentInChildren<MeshRenderer>(false);
            if(render){
                // Refresh writes the block immediately, with red fill and zero phase.
                mpb.SetColor("_FillColor" , Color.red);
                mpb.SetFloat("_FillPhase" , 0);
                render.SetPropertyBlock(mpb);
            }
        }
    }

    public void Change(){
        if(!inAnimation && duration != null){
            duration.Reset();
            inAnimation = true;
            if(render == null){
                render = this.GetComponentInChildren<MeshRenderer>(false);
                if(render){
                    // The fill color is only staged here; it reaches the renderer with the next
                    // SetPropertyBlock from Update, ChangeTo or Revert.
                    mpb.SetColor("_FillColor" , Color.red);
                }                
            }
            currentCircle = circleTime;
        }            
    }

    public void ChangeTo(float percent){
        if(render){
            // E.g. percent 1 with phase 0.5 sets _FillPhase to 0.5.
            mpb.SetFloat("_FillPhase" , percent * phase);
            render.SetPropertyBlock(mpb);      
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
            mpb.SetFloat("_FillPhase" , 0);
            render.SetPropertyBlock(mpb);                    
        }                
        Stop();
    }

    void Update () {
        if(inAnimation && render){
            duration.Tick(Time.deltaTime);
            // Earlier cycles only count time. E.g. circleTime 3 runs two silent cycles, then fills
            // over the third.
            if(currentCircle <= 1 && render){
                mpb.SetFloat("_FillPhase" , phase * duration.Percent());
                render.SetPropertyBlock(mpb);          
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
