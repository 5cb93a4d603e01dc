/*
 * Drives the main camera each frame. It follows the midpoint of the player's two tracks, zooms out
 * with the player's high-speed percentage, and keeps the camera within a small radius of that
 * point plus an eased offset. Start builds inset screen corners for edge intersection and scales
 * the starting size by screen aspect. Lock and Release freeze and resume the followed center. An
 * active CameraControl can take over the size or offset easing. The viewport helpers classify
 * world positions against the visible area and against wider margins around it.
 */
using UnityEngine;

public class CameraManager : MonoSingleton<CameraManager>
{
    /// <summary>
    /// Screen-pixel corners inset 70 pixels from the edges, with bl and br also leaving boardHeight
    /// on tall phones, plus the screen center sc; GetBoardIntersection casts from sc against these
    /// edges.
    /// </summary>
    private Vector2 tl, tr, bl, br, sc;
    private Player player;
    private bool locked;
    private Vector2 center;

    [HideInInspector]
    public Vector2 aimOffset = Vector2.zero;
    private Vector3 aimPosition = Vector2.zero;

    /// <summary>
    /// Largest distance the camera may trail its aim point before Update pulls it back.
    /// </summary>
    private float cameraSafeRadius = 1.58f;
    public Camera mainCamera;
    private float defaultSize;

    /// <summary>
    /// Extra size added at full high speed on top of targetSize; SetMaxSpeedSize stores it as a
    /// difference from the target.
    /// </summary>
    private float highSpeedSize = 3.5f;
    private float dpiSize;
    private float resolution = 0.5625f;
    private float fixedRatio = 1.1f;

    private float curHighSpeedSize;


    private Vector2 point = Vector2.zero;
    private float targetSize = 13f;

    [HideInInspector]
    public Vector2 targetOffset = Vector2.zero;

    private float lastHighPercent ;
    private float brakeTime;
    private bool enlarge = true;

    private void Start()
    {
        player = GetComponent<Player>();
        mainCamera = Camera.main;

        int baseX = 70;
        int boardHeight = 0;
        if (GameFrameWork.GetInstance().IsTallPhone())
        {
            boardHeight = 44;
        }
        float ratio = Screen.height / 1334;
        tl = new Vector2(baseX, baseX + 20f * ratio);
        tr = new Vector2(Screen.width - baseX, baseX + 20f * ratio);
        bl = new Vector2(baseX, Screen.height - baseX - boardHeight);
        br = new Vector2(Screen.width - baseX, Screen.height - baseX - boardHeight);
        sc = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);



        defaultSize = mainCamera.orthographicSize;
        lastHighPercent = MonoSingleton<Player>.GetInstance().GetHighSpeedPercent();
        curHighSpeedSize = 0;



        // A portrait 1080x1920 screen gives aspect 0.5625, widthRatio 1 and size 13 × 1 × 1.1 =
        // 14.3; a 3:4 screen gives widthRatio 0.75 and size about 10.7, so wider screens get a
        // smaller size.
        float aspectRatio = (float)Screen.width / Screen.height;

        float widthRatio = resolution / aspectRatio;

        mainCamera.orthographicSize = targetSize * widthRatio * fixedRatio;
        targetSize = mainCamera.orthographicSize;

    }


    public bool IsPositionInViewPort(Vector3 pos)
    {
        Vector3 viewPortPos = mainCamera.WorldToViewportPoint(pos);


        return viewPortPos.x >= 0 && viewPortPos.x <= 1 && viewPortPos.y >= 0 && viewPortPos.y <= 1;
    }

    public bool IsPositionUnderViewPort(Vector3 pos)
    {
        Vector3 viewPortPos = mainCamera.WorldToViewportPoint(pos);

        return viewPortPos.y < 0;
    }

    public bool IsPositionNearlyUnderViewPort(Vector3 pos)
    {
        Vector3 viewPortPos = mainCamera.WorldToViewportPoint(pos);

        return viewPortPos.y < -0.1f;
    }


    /// <summary>
    /// The margin widens from 0.1 here to 0.5 and then 1 viewport unit in the next two checks, so a
    /// point off screen can still count as near.
    /// </summary>
    public bool IsPositionNearViewPort(Vector3 pos)
    {
        Vector3 viewPortPos = mainCamera.WorldToViewportPoint(pos);
        return viewPortPos.x >= -0.1f && viewPortPos.x <= 1.1f && viewPortPos.y >= -0.1f && viewPortPos.y <= 1.1f;
    }

    public bool IsPositionInMiddleRange(Vector3 pos)
    {
        Vector3 viewPortPos = mainCamera.WorldToViewportPoint(pos);
        return viewPortPos.x >= -0.5f && viewPortPos.x <= 1.5f && viewPortPos.y >= -0.5f && viewPortPos.y <= 1.5f;
    }

    public bool IsPositionInFarRange(Vector3 pos)
    {
        Vector3 viewPortPos = mainCamera.WorldToViewportPoint(pos);
        return viewPortPos.x >= -1 && viewPortPos.x <= 2 && viewPortPos.y >= -1 && viewPortPos.y <= 2;
    }


    /// <summary>
    /// Intersects the line from the screen center sc toward from with the inset edges: first the
    /// high-y edge, then the left and right edges; bottom tests only the tr–tl edge at low y. A
    /// LineUtils result of 1 counts as a hit, and Vector2.zero means no edge was hit.
    /// </summary>
    public Vector2 GetBoardIntersection(Vector2 from, bool bottom = false)
    {
        if (bottom)
        {
            if (LineUtils.GetIntersection(tr, tl, sc, from, ref point) == 1)
            {
                return point;
            }
            else
            {
                return Vector2.zero;
            }
        }
        if (LineUtils.GetIntersection(bl, br, sc, from, ref point) == 1)
        {
            return point;
        }
        if (LineUtils.GetIntersection(tl, bl, sc, from, ref point) == 1)
        {
            return point;
        }
        if (LineUtils.GetIntersection(br, tr, sc, from, ref point) == 1)
        {
            return point;
        }
        return Vector2.zero;
    }



    /// <summary>
    /// Freezes center at the current track midpoint; Update stops following until Release.
    /// </summary>
    public void Lock()
    {
        UpdateCenter();
        locked = true;
    }

    public void UpdateCenter()
    {
        center = (player.trackA.position + player.trackB.position) * 0.5f;
    }


    public void Release()
    {
        locked = false;
    }

    public void Punch(float ratio = 2)
    {
        iTween.PunchPosition(mainCamera.gameObject, new Vector3(UnityEngine.Random.Range(-ratio, ratio), UnityEngine.Random.Range(-ratio, ratio), 0), 1f);
    }

    public void Shake(float ratio = 2)
    {
        iTween.PunchPosition(mainCamera.gameObject, new Vector3(UnityEngine.Random.Range(-ratio, ratio), UnityEngine.Random.Range(-ratio, ratio), 0), 0.2f);

    }

    /// <summary>
    /// Applies the same aspect scaling as Start; Update eases the camera toward the result instead
    /// of jumping to it.
    /// </summary>
    public void SetTargetSize(float size)
    {


        float aspectRatio = (float)Screen.width / Screen.height;

        float widthRatio = resolution / aspectRatio;

        targetSize = size * widthRatio * fixedRatio;

        Debug.Log("Camera Size " + targetSize);


    }

    public void SetMaxSpeedSize(float size)
    {


        float aspectRatio = (float)Screen.width / Screen.height;

        float widthRatio = resolution / aspectRatio;

        // The result depends on targetSize at the time of the call, because it is stored as the
        // zoom added beyond the target.
        highSpeedSize = size * widthRatio * fixedRatio - targetSize;

        Debug.Log("High Speed Size " + highSpeedSize);


    }

    public void SetTargetOffset(Vector2 offset)
    {

        targetOffset = offset;

        Debug.Log("Camera Offset " + targetOffset);


    }


    void Update()
    {

        if (!locked)
        {
            // Moves 20% of the remaining gap per frame while farther than 0.2 units, then snaps to
            // the target to end the tail.
            Vector3 aimTarget = (player.trackA.position + player.trackB.position) * 0.5f;
            if (Vector3.Distance(aimTarget, center) > 0.2f)
            {
                center = Vector3.Lerp(center, aimTarget, 0.2f);
            }
            else
            {
                center = aimTarget;
            }
        }



        float size = highSpeedSize * MonoSingleton<Player>.GetInstance().GetHighSpeedPercent();
        // Covers half the remaining gap to the speed zoom each frame.
        curHighSpeedSize = curHighSpeedSize + (size - curHighSpeedSize) * 0.5f;

        // After the first frame lastHighPercent holds the previous frame's size. A change from
        // enlarging to not enlarging sets a 1.5 brake, which is subtracted from the target size
        // and decays by 0.03 per frame, about 50 frames.
        bool curEnlarge = size >= lastHighPercent && size != 0;
        if (enlarge != curEnlarge)
        {
            if (curEnlarge == false)
            {
                brakeTime = 1.5f;
            }
        }

        brakeTime -= 0.03f;
        brakeTime = Mathf.Max(0, brakeTime);

        enlarge = curEnlarge;
        lastHighPercent = size;


        if (CameraControl.activatedCtrl == null)
        { 
            // Size eases 0.5% of the gap per frame while enlarging and 2% otherwise, so zooming
            // back in is faster.
            float resetValue = enlarge ? 0.005f : 0.02f;
            mainCamera.orthographicSize = mainCamera.orthographicSize + (targetSize + curHighSpeedSize - brakeTime - mainCamera.orthographicSize) * resetValue;
            aimOffset = aimOffset + (targetOffset - aimOffset) * 0.005f;
        }
        else if (CameraControl.activatedCtrl != null && !CameraControl.activatedCtrl.effectSize)
        {
            float resetValue = enlarge ? 0.005f : 0.02f;
            mainCamera.orthographicSize = mainCamera.orthographicSize + (targetSize + curHighSpeedSize - brakeTime - mainCamera.orthographicSize) * resetValue;
        }
        // An active control that does not own the offset still lets the offset ease toward
        // targetOffset.
        if (CameraControl.activatedCtrl != null && !CameraControl.activatedCtrl.effectOffset)
        {
            aimOffset = aimOffset + (targetOffset - aimOffset) * 0.005f;
        }

        aimPosition = new Vector3(center.x + aimOffset.x, center.y + aimOffset.y, mainCamera.transform.position.z);
        float dist = Vector3.Distance(mainCamera.transform.position, aimPosition);


        // Past the safe radius the camera goes to the point on that radius along its current
        // direction from the aim point: it snaps there when more than 10 units away, and otherwise
        // lerps at 4 × deltaTime, or 20 × deltaTime while skating.
        if (dist > cameraSafeRadius)
        {
            Vector3 safePosition = Vector3.zero;
            if (dist > 10)
            {
                safePosition = aimPosition + (mainCamera.transform.position - aimPosition).normalized * cameraSafeRadius;
                mainCamera.transform.position = safePosition;
            }
            else
            {
                safePosition = aimPosition + (mainCamera.transform.position - aimPosition).normalized * cameraSafeRadius;

                float smooth = 4;
                if (MonoSingleton<Player>.GetInstance().IsInSkate()) smooth *= 5;
                mainCamera.transform.position = Vector3.Lerp(mainCamera.transform.position, safePosition, Time.deltaTime * smooth);
            }
        }
    }
}
