/*
 * Shows an on-screen marker for a world object that sits off or near the edge of the camera view.
 * Init binds the target object and sets the canvas to render through the UI camera. Each
 * LateUpdate decides whether the marker group is visible, and UpdatePosition points the arrow
 * toward the target, scales it by distance and places it where the view border meets the target's
 * direction. The marker destroys itself once its target is gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class OutScreenIndicator : MonoBehaviour
{
    GameObject entity;
    public CanvasGroup group;
    public Text label;
    public GameObject boss;
    public GameObject indicator;
    public GameObject dlcBoss;

    Canvas canvas;

    bool isBoss;
    Vector2 lastPosition;
    /// <summary>
    /// When set, range and near-viewport checks are bypassed and the startup delay is skipped.
    /// </summary>
    bool isAlways = false;
    /// <summary>
    /// Seconds the group stays hidden after it first becomes placeable; it counts down only on
    /// frames where the group was just activated.
    /// </summary>
    float delayTime = 1;
    float ratio = 1;

    public void Awake()
    {
        boss.gameObject.SetActive(false);
        indicator.gameObject.SetActive(false);
        group.gameObject.SetActive(false);
        label.gameObject.SetActive(false);
        dlcBoss.gameObject.SetActive(false);
    }

    public void SetIsBoss(bool flag, bool always)
    {
        isAlways = always;
        indicator.gameObject.SetActive(!flag);
        boss.gameObject.SetActive(flag);
    }

    public void SetIsDLCBoss(bool flag, bool stage1)
    {
        // DLC boss markers are always shown; stage1 chooses which of the two child boss graphics
        // is active.
        isAlways = true;
        indicator.gameObject.SetActive(!flag);
        dlcBoss.gameObject.SetActive(flag);
        dlcBoss.transform.Find("bossA").gameObject.SetActive(stage1);
        dlcBoss.transform.Find("bossB").gameObject.SetActive(!stage1);
        boss.gameObject.SetActive(false);
    }

    public void SetLabel(string s)
    {
        label.gameObject.SetActive(true);
        label.text = s;
    }

    public void SetRatio(float s)
    {
        ratio = s;
    }

    public void HurtNotify()
    {
        // The hurt flash plays only while the regular boss graphic is showing.
        if (boss.activeInHierarchy)
        {
            ImageColorChange change = boss.GetComponentInChildren<ImageColorChange>();
            if (change)
            {
                change.Change();
            }
        }
    }

    public void Init(GameObject e)
    {
        entity = e;
        canvas = GetComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = MonoSingleton<UIManager>.GetInstance().uiCamera;
    }

    void LateUpdate()
    {
        if (!entity)
        {
            Destroy(gameObject);
            return;
        }

        if (!entity.activeInHierarchy)
        {
            group.gameObject.SetActive(false);
            return;
        }

        if (MonoSingleton<ProcedureManager>.GetInstance() && MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment() && MonoSingleton<ProcedureManager>.GetInstance().GetCurrentSegment().checkPointerLoader != null)
        {
            group.gameObject.SetActive(false);
            return;
        }

        bool inRange = false;
        if (boss.activeInHierarchy)
        {
            // Boss markers use the far range check and regular markers the middle one.
            inRange = MonoSingleton<CameraManager>.GetInstance().IsPositionInFarRange(entity.transform.position);
        }
        else
        {
            inRange = MonoSingleton<CameraManager>.GetInstance().IsPositionInMiddleRange(entity.transform.position);
        }
        if (isAlways)
        {
            inRange = true;
            // −1 skips the delay countdown below.
            delayTime = -1;
        }

        if (inRange)
        {
            if (MonoSingleton<CameraManager>.GetInstance().IsPositionNearViewPort(entity.transform.position) && !isAlways)
            {
                group.gameObject.SetActive(false);
                // Resetting lastPosition makes the next placement wait one frame before the group
                // shows again.
                lastPosition = Vector2.zero;
            }
            else
            {
                UpdatePosition();
            }
        }
        else
        {
            group.gameObject.SetActive(false);
            lastPosition = Vector2.zero;
        }

        // UpdatePosition may have just activated the group; while the delay has not run out it is
        // hidden again and the timer drops by the frame time.
        if (group.gameObject.activeInHierarchy && delayTime >= 0)
        {
            delayTime -= Time.deltaTime;
            group.gameObject.SetActive(false);
        }

        // The global UI visibility flag is applied last, so it overrides every earlier decision.
        if (!MonoSingleton<UIManager>.GetInstance().showUI)
        {
            group.gameObject.SetActive(false);
        }
    }

    void UpdatePosition()
    {
        Vector3 screenPos = MonoSingleton<CameraManager>.GetInstance().mainCamera.WorldToScreenPoint(entity.transform.position);

        Vector2 delta = new Vector2(screenPos.x - Screen.width * 0.5f, screenPos.y - Screen.height * 0.5f);
        // Converts the screen-centre-to-target vector to degrees (57.29578 is 180/π).
        float angle = (float)System.Math.Atan2(delta.y, delta.x) * 57.29578f;

        boss.transform.localEulerAngles = new Vector3(0, 0, angle + 180);
        indicator.transform.localEulerAngles = new Vector3(0, 0, angle + 180);

        // A zero result means no border point was found, and placement is skipped this frame.
        Vector3 v = MonoSingleton<CameraManager>.GetInstance().GetBoardIntersection(screenPos, dlcBoss.gameObject.activeSelf);
        v.z = 0;
        screenPos.z = 0;
        float value = (screenPos - v).magnitude;
        // The gap between the target and its border point is normalised by 400 and clamped to
        // 0..1.
        value /= 400;
        value = Mathf.Max(0, Mathf.Min(value, 1));

        // Target scale runs from 1.3 at zero distance down to 0.55 at 400 or more; a gap of 200
        // gives 1.3 − 0.5 × 0.75 = 0.925, then multiplied by ratio.
        Vector3 target = Vector3.one * 1.3f - Vector3.one * value * 0.75f;
        target *= ratio;
        // Each scale moves 10% of the way to its target per frame, easing changes instead of
        // snapping.
        boss.transform.localScale += (target - boss.transform.localScale) * 0.1f;
        indicator.transform.localScale += (target - indicator.transform.localScale) * 0.1f;
        dlcBoss.transform.localScale += (ratio * Vector3.one - dlcBoss.transform.localScale) * 0.1f;
        label.transform.localScale += (ratio * Vector3.one - label.transform.localScale) * 0.1f;
        // The label sits to the right of the DLC boss graphic, 160 units times its current scale.
        label.GetComponent<RectTransform>().anchoredPosition = dlcBoss.GetComponent<RectTransform>().anchoredPosition + Vector2.right * label.transform.localScale.x * 160;

        if (v != Vector3.zero)
        {
            Vector2 pos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, v, canvas.worldCamera, out pos);

            // The group shows only when the new local point lies within 50 units of the previous
            // frame's, so a large jump hides it for a frame; always-on markers keep their current
            // state instead.
            if (pos != Vector2.zero && Vector2.Distance(pos, lastPosition) < 50)
            {
                group.gameObject.SetActive(true);
                group.GetComponent<RectTransform>().anchoredPosition = pos;
            }
            else
            {
                if (!isAlways)
                    group.gameObject.SetActive(false);
            }
            lastPosition = pos;
        }
    }
}
