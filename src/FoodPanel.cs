/// <summary>
/// Shows the ScoreManager score as an "x" count beside an icon with one child image per grade, and
/// hides itself on HideHitpoint. Update acts only when the score changes and the player is alive:
/// it punches the icon and label, picks the grade child and shifts the icon left as the number
/// gains digits. Start stores the starting positions that UpdatePosition and UpdateShopPosition lay
/// out from. The panel shows only outside looped mode.
/// </summary>
public class FoodPanel : Panel<FoodPanel> {
    private int score;

    public UnityEngine.UI.Text label;
    public UnityEngine.Transform icon;

    private int progress;

    /// <summary>
    /// Base position for the icon that UpdateIconPosition offsets by digit count; set by the two
    /// layout methods.
    /// </summary>
    private UnityEngine.Vector2 iconCurrent;

    /// <summary>
    /// Activates only the child whose index equals grade, so grades 0 to 3 need at least four
    /// children; a grade with no matching child turns them all off.
    /// </summary>
    private void UpdateGrade(int grade) {
        int cnt = icon.childCount;
        for(int i = 0; i < cnt; i ++) {
            icon.GetChild(i).gameObject.SetActive(i == grade);
        }
    }

    private void Update() {
        if(MonoSingleton<Player>.GetInstance().isDead) { return; }
        // The cached score is compared so that the punches and relayout run only when the score
        // changes, not on every frame.
        if (score != Singleton<ScoreManager>.GetInstance().score) {
            score = Singleton<ScoreManager>.GetInstance().score;
            label.text = "x" + score;
            iTween.PunchScale(icon.gameObject, UnityEngine.Vector3.one * 0.2f, 1.0f);
            iTween.PunchScale(label.gameObject, UnityEngine.Vector3.one * 0.2f, 1.0f);
            // Grade 0 is a score of 0, grade 1 is 1 to 50, grade 2 is 51 to 150, and grade 3
            // covers more than 150 and also any negative score.
            if (score == 0) {
                UpdateGrade(0);
            } else if(score > 0 && score <= 50) {
                UpdateGrade(1);
            } else if(score > 50 && score <= 150) {
                UpdateGrade(2);
            } else {
                UpdateGrade(3);
            }
            UpdateIconPosition();
        }
    }

    private UnityEngine.Vector2 original;
    private UnityEngine.Vector2 originalLabel;

    private void OnDestroy() {
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.HideHitpoint, new System.Action<GameEvent>(OnHidePanel));
    }

    private void UpdateIconPosition() {
        // Moves 26 units left per digit beyond the first, so a score of 120 has 3 digits and the
        // icon sits 52 units left of iconCurrent.
        int shift = 26 * (score.ToString().Length - 1);
        icon.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(iconCurrent.x - shift, icon.GetComponent<UnityEngine.RectTransform>().anchoredPosition.y);
    }

    private void OnHidePanel(GameEvent evt) {
        gameObject.SetActive(false);
    }

    public void UpdatePosition() {
        // On tall phones both the icon and the label sit 50 units lower than their starting
        // positions.
        if(Singleton<GameFrameWork>.GetInstance().IsTallPhone()) {
            icon.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(original.x, original.y - 50);
            label.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(originalLabel.x, originalLabel.y - 50);
        } else {
            icon.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(original.x, original.y);
            label.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(originalLabel.x, originalLabel.y);
        }
        iconCurrent = original;
        UpdateIconPosition();
    }

    public void UpdateShopPosition() {
        // Shop layout: both the icon and the label go 20 units left of the icon's starting x, at a
        // fixed y of -285.
        icon.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(original.x - 20, -285);
        label.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(original.x - 20, -285);
        iconCurrent = original + UnityEngine.Vector2.left * 20;
        UpdateIconPosition();
    }

    private void Start() {
        // Must run before UpdatePosition, which lays out from these stored positions.
        original = icon.GetComponent<UnityEngine.RectTransform>().anchoredPosition;
        originalLabel = label.GetComponent<UnityEngine.RectTransform>().anchoredPosition;

        UpdatePosition(); 

        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.HideHitpoint, new System.Action<GameEvent>(OnHidePanel));
        UpdateGrade(0);
        gameObject.SetActive(!MonoSingleton<ProcedureManager>.GetInstance().looped);
    }
}
