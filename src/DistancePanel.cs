/// <summary>
/// Shows the mini-game distance as a whole number followed by "m", refreshed on every frame, and
/// only in looped mode.
/// </summary>
public class DistancePanel : UnityEngine.MonoBehaviour {
    public UnityEngine.UI.Text label;

    private System.Text.StringBuilder builder = new System.Text.StringBuilder();

    private void Start() {
        gameObject.SetActive(MonoSingleton<ProcedureManager>.GetInstance().looped);
    }

    private void Update() {
        // One StringBuilder is cleared and reused rather than building a new string chain each
        // frame.
        builder.Length = 0;
        builder.Append(((int)MonoSingleton<MiniGameManager>.GetInstance().distance).ToString());
        builder.Append("m");
        label.text = builder.ToString();
    }
}
