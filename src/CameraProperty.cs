/*
 * Serializable camera settings: a look-at target, duration, size and offset, with a constructor
 * that sets all but the target.
 */
using UnityEngine;
using System;

[Serializable]
public class CameraProperty
{
    public GameObject lookAtTarget;
    public float duration = 1;
    public float size = 5;
    public Vector3 offset = Vector3.zero;

    public CameraProperty()
    {

    }

    public CameraProperty(float duration ,float size,Vector3 offset)
    {
        this.duration = duration;
        this.size = size;
        this.offset = offset;
    }
}
