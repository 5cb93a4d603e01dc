/*
 * Turns a 2D direction into a z rotation in degrees so that the side named by faceAxis points
 * along it. Example: direction (0,1) is 90 degrees, which gives 0 for UP, 270 for unmirrored LEFT
 * or RIGHT, 90 when mirrored, and -180 for DOWN. Any other axis returns the current local
 * rotation.
 */
using UnityEngine;

public class Face : MonoBehaviour
{

    public AxisDirection faceAxis;
    public Vector3 GetRotation(Vector3 direction)
    {
        if (faceAxis == AxisDirection.UP)
        {
            return new Vector3(0, 0, Mathf.Atan2(direction.y, direction.x) * 180 / 3.1415926f - 90);
        }
        else if (faceAxis == AxisDirection.LEFT || faceAxis == AxisDirection.RIGHT)
        {
            bool isMirrored = transform.localScale.x < 0;
            if (isMirrored)
            {
                return new Vector3(0, 0, Mathf.Atan2(direction.y, direction.x) * 180 / 3.1415926f);
            }
            else
            {
                return new Vector3(0, 0, Mathf.Atan2(direction.y, direction.x) * 180 / 3.1415926f + 180);
            }
        }
        else if (faceAxis == AxisDirection.DOWN)
        {
            return new Vector3(0, 0, Mathf.Atan2(direction.y, direction.x) * 180 / 3.1415926f - 270);
        }
        else
        {
            return transform.localEulerAngles;
        }
    }
}
