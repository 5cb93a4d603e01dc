/*
 * Draws a screen-space hit point bar that follows an entity in the world. Init sizes the bar, lays
 * out segment dividers and binds the canvas to the UI camera. LateUpdate then destroys the bar
 * once the entity is gone and hides it while the entity is inactive. When the entity is near the
 * viewport, it fills the bar from hitPoint over originalPoint and eases the middle image toward
 * that fill. SetHitpoint stores new values and shows or hides the bar. SetHitable, Enter and Leave
 * change the look only when Init enabled the bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class HitpointBar : MonoBehaviour {
    public Image progress;
    public GameObject split;
    public Image middle;
    public Image background;
    int hitPoint;
    int originalPoint;
    float width = 70f;
    public CanvasGroup group;
    Counter showDuration = null;
    GameObject entity;
    Canvas canvas;
    float alpha;
    float height;
    float keyIconHeight;

    public Image undeadIcon;
    public Image keyIcon;
    public RectTransform left;
    public RectTransform right;

    public Color32 normalColor;
    public Color32 undeadColor;

    bool keyEntity;
    bool showHpbar;

    public void Awake()
    {
        undeadIcon.color = undeadColor;
    }

    public void SetHitable(bool hitable)
    {
        if (showHpbar)
        {
            progress.color = (hitable ? normalColor : undeadColor);
            middle.gameObject.SetActive(hitable);
            undeadIcon.gameObject.SetActive(!hitable);
            undeadIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-width / 2f - 20f, 0f);
            // With width 70, the right piece sits at -45 when hittable and at -85 when not,
            // leaving room for the undead icon placed at -55.
            float xtarget = (hitable ? -width / 2f - 10f : -width / 2f - 50f);

            left.anchoredPosition = new Vector2(width / 2f + 10f, left.anchoredPosition.y);
            right.anchoredPosition = new Vector2(xtarget, right.anchoredPosition.y);
        }
    }

    public void Leave()
    {
        if (showHpbar)
        {
            left.gameObject.SetActive(false);
            right.gameObject.SetActive(false);
        }
    }

    public void Enter()
    {
        if (showHpbar)
        {
            left.gameObject.SetActive(true);
            right.gameObject.SetActive(true);
            left.GetComponent<Animator>().SetTrigger("Enter");
            right.GetComponent<Animator>().SetTrigger("Enter");
        }
    }

    public void Init(GameObject owner, int hp, float barHeight, float widthScale, bool hitable, bool showBar, bool showKey, float keyHeight)
    {
        // With hp of zero Init returns before anything is set, so entity stays null and the first
        // LateUpdate destroys the bar.
        if (hp == 0)
            return;

        showHpbar = showBar;

        showDuration = new Counter(3f);
        originalPoint = hp;
        entity = owner;
        canvas = GetComponent<Canvas>();
        // UpdatePosition passes this worldCamera when converting screen points into canvas-local
        // ones.
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = MonoSingleton<UIManager>.GetInstance().uiCamera;
        height = barHeight;
        // Multiplies the field, so every Init call scales it again; widthScale = 1.5 turns 70 into 105.
        width *= widthScale;        
        SetHitable(hitable);
        progress.GetComponent<RectTransform>().sizeDelta = new Vector2(width, progress.GetComponent<RectTransform>().sizeDelta.y);
        middle.GetComponent<RectTransform>().sizeDelta = new Vector2(width, middle.GetComponent<RectTransform>().sizeDelta.y);
        background.GetComponent<RectTransform>().sizeDelta = new Vector2(width, background.GetComponent<RectTransform>().sizeDelta.y);

        hitPoint = originalPoint;
        keyEntity = showKey;
        keyIcon.gameObject.SetActive(showKey);
        keyIconHeight = keyHeight;

        // The side pieces start hidden until Enter shows them.
        left.gameObject.SetActive(false);
        right.gameObject.SetActive(false);

        if (showHpbar)
        {
            // Places hp - 1 dividers at steps of width / hp from the left edge, reusing the
            // template for the first and cloning the last-placed one for each further one; with
            // width 70 and hp 4 they sit at -17.5, 0 and 17.5.
            float splitLength = width / hp;
            if (hp == 1)
            {
                // A single hit point needs no divider, so the template is removed at once.
                DestroyImmediate(split);
            }
            else
            {
                for (int i = 0; i < hp; ++i)
                {
                    if (i + 1 < hp)
                    {
                        split.GetComponent<RectTransform>().anchoredPosition = new Vector2(-width / 2f + splitLength + splitLength * i, split.GetComponent<RectTransform>().anchoredPosition.y);
                        if (i + 2 < hp)
                        {
                            split = Instantiate(split, split.transform.parent);
                        }
                    }
                }
            }
        }
        else
        {
            background.gameObject.SetActive(false);
            middle.gameObject.SetActive(false);
            progress.gameObject.SetActive(false);
            split.gameObject.SetActive(false); 
            undeadIcon.gameObject.SetActive(false);  
        }
    }


    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        // A destroyed entity compares as null in Unity, so the bar removes itself with its owner.
        if (!entity)
        {
            Destroy(gameObject);
            return;
        }        
        if (!entity.activeInHierarchy)
        {
            Hide();
            return;
        }
        if (MonoSingleton<CameraManager>.GetInstance().IsPositionNearViewPort(entity.transform.position))
        {
            group.gameObject.SetActive(true);
            showDuration.Tick(Time.deltaTime);
            // The fill is the fraction of hit points left; 3 of 4 gives 0.75.
            progress.fillAmount = (float)hitPoint / originalPoint;
            // The middle image closes 5% of its gap to progress each frame, so it trails behind a
            // hit; going from 1.0 to 0.75, the first frame moves it to 0.9875.
            middle.fillAmount += (progress.fillAmount - middle.fillAmount) * 0.05f;
            UpdatePosition();
        }
        else
        {
            group.gameObject.SetActive(false);
        }
        // Runs after the viewport check, so the global UI switch overrides it.
        if (!MonoSingleton<UIManager>.GetInstance().showUI) {
            group.gameObject.SetActive(false);
        }
    }

    void UpdatePosition()
    {
        Vector2 viewPort;
        // Projects a point 0.75 × height below the entity's pivot to the screen through the main
        // camera, then into canvas-local coordinates for the group.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, MonoSingleton<CameraManager>.GetInstance().mainCamera.WorldToScreenPoint(entity.transform.position - Vector3.up * height * 0.75f), canvas.worldCamera, out viewPort);
        group.GetComponent<RectTransform>().anchoredPosition = viewPort;
        if (keyEntity)
        {
            // The key icon uses a point above the entity and is converted relative to the group's
            // rect, which was just moved.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(group.transform as RectTransform, MonoSingleton<CameraManager>.GetInstance().mainCamera.WorldToScreenPoint(entity.transform.position + Vector3.up * keyIconHeight * 0.75f), canvas.worldCamera, out viewPort);
            keyIcon.GetComponent<RectTransform>().anchoredPosition = viewPort;
        }        
    }

    public void SetHitpoint(int value, bool instant = false)
    {
        hitPoint = value;
        // An instant update snaps both fills, skipping the trailing middle animation.
        if (instant)
        {
            progress.fillAmount = (float)hitPoint / originalPoint;
            middle.fillAmount = progress.fillAmount;
        }
        // Zero or less hides the bar; any positive value restarts showDuration and shows it.
        if (hitPoint <= 0)
        {
            Hide();
        }
        else
        {
            showDuration.Reset();
            Show();
        }
    }
}
