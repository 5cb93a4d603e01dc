/*
 * Keeps a disabled flag in step with Unity's OnEnable and OnDisable callbacks through virtual
 * Enable and Disable. It turns directions into rotations through a Face looked up on this object
 * or its parents at Awake.
 */
using UnityEngine;

public class AIEntity : CopyableBase {
    protected bool disabled = false;
    // when set, AcceptDamageEntity.DisableAI follows the enemy's hitable state
    // instead of always disabling this AI
    public bool linkWithHitable = false;

    protected Face faceConfig;

    void Awake () {
        this.Init();
    }

    virtual public void Init () {
        faceConfig = this.GetComponentInParent<Face>();
    }

    void OnDisable(){
        Disable();
    }

    void OnEnable(){
        Enable();
    }

    public Vector3 GetRotation(Vector3 direction){
        if(faceConfig){
            return faceConfig.GetRotation(direction);
        }
        // With no Face found, callers get a zero rotation.
        return Vector3.zero;
    }

    public bool IsDisable(){
        return disabled;
    }

    virtual public void Disable(){
        disabled = true;
    }

    virtual public void Enable(){
        disabled = false;
    }
}
