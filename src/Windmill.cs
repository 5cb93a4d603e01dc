/*
 * Rotates a device about z while activated, at speed × 100 degrees per second. It uses a kinematic
 * Rigidbody2D when one exists and sets local Euler angles otherwise. Flip reverses the direction,
 * and Activate and UnActivate toggle the rotation with sounds.
 */
using UnityEngine;

public class Windmill : Device {
    public float speed = 1f;
    public bool activated = true;
    public string SE_on_active;
    public string SE_on_unactive;
    
    private float rotation;
    private Rigidbody2D rigidBody;

    override public void AddFootPrint(GameObject fp){
        base.AddFootPrint(fp);
        // Footprints are reparented under a child named Body, so they turn with it, and nudged to
        // z -0.1.
        Transform body = this.transform.Find("Body");
        if(body){
            fp.transform.parent = body;
            fp.transform.localPosition = new Vector3(fp.transform.localPosition.x , fp.transform.localPosition.y , -0.1f);
        }           
    }
    override public void Copy(CopyableBase copy){
        // Copies only speed and activated from another Windmill.
        if (copy)
        {
            Windmill cp = copy.GetComponent<Windmill>();
            if(cp)
            {
                speed = cp.speed;
                activated = cp.activated;
            }
        }
    }

    void OnDestroy(){
        // Destroying a windmill plays the deactivation sound.
        UnActivate();
    }

    void Start () {
        // Starts the accumulated angle from the current z rotation.
        rotation = this.transform.localEulerAngles.z;
        rigidBody = this.GetComponent<Rigidbody2D>();
        if(rigidBody){
            rigidBody.isKinematic = true;
        }   
        RegisterSticker();
    }

    public void Activate(){
        SoundManager.GetInstance().PlaySound(SE_on_active , gameObject);
        activated = true;
    }

    public void UnActivate(){
        SoundManager.GetInstance().PlaySound(SE_on_unactive , gameObject);
        activated = false;
    }
    
    public void Flip(){
        speed *= -1;
    }
    // Update is called once per frame    
    void Update () {
        if(activated){     
            rotation += speed * 100 * Time.deltaTime;
            if(rigidBody){
                rigidBody.MoveRotation(rotation);
            }else{
                this.transform.localEulerAngles = new Vector3(0 , 0 , rotation);
            }
        }
    }
}
