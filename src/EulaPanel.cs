/// <summary>
/// A MonoBehaviour with empty Start and Update hooks.
/// </summary>
public class EulaPanel : UnityEngine.MonoBehaviour {
    private void Start() {
        
    }

    private void Update() {
        
    }
}
