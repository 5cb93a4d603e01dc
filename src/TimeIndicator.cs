/*
 * Keeps a progress ring over a world object on a canvas rendered through the UI camera. Each frame
 * the ring hides if the entity is inactive, if a checkpoint loader is running, or if the entity is
 * off-screen. Otherwise it moves to the entity's projected position. Once the entity is destroyed,
 * the indicator destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
public class TimeIndicator : MonoBehaviour
{
    private GameObject entity;
    public CanvasGroup group;
    public Image progress;
    private Canvas canvas;

    public void Init(GameObject e)
    {
        // Init must run before Update, because it sets the entity and canvas that Update uses.
        entity = e;
        canvas = GetComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = UIManager.GetInstance().uiCamera;
    }

    public void SetProgress(float percent)
    {
        progress.fillAmount = percent;
    }

    void Update()
    {
        if(!entity)
        {
            Destroy(gameObject);
        }
        else if( !entity.activeInHierarchy)
        {
            group.gameObject.SetActive(false);
        }
        else if(ProcedureManager.GetInstance() && ProcedureManager.GetInstance().GetCurrentSegment() && ProcedureManager.GetInstance().GetCurrentSegment().checkPointerLoader != null)
        {
            group.gameObject.SetActive(false);
        }

        else if (CameraManager.GetInstance().IsPositionInViewPort(entity.transform.position))
        {
            group.gameObject.SetActive(true);
            UpdatePosition();
        }
        else
        {
            group.gameObject.SetActive(false);
        }
    }

    void UpdatePosition()
    {
        Vector2 pos;
        // The main camera projects the entity to the screen, then the UI camera maps that point
        // into this rectangle.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, CameraManager.GetInstance().mainCamera.WorldToScreenPoint(entity.transform.position), canvas.worldCamera, out pos);
        group.GetComponent<RectTransform>().anchoredPosition = pos;
    }
}
