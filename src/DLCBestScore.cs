/// <summary>
/// Shows a new-record banner for the DLC mode when ShowDLCNewRecord is dispatched, and hides it on
/// HideDLCNewRecord or by itself after four seconds. Show restarts the particle effects and punches
/// the banner's scale. Update then counts time from the reset done in Show, shrinks the banner to
/// zero at 3.5 seconds and calls Hide from 4 seconds on.
/// </summary>
public class DLCBestScore : Panel<DLCBestScore> {
    public UnityEngine.GameObject particle;
    public UnityEngine.GameObject banner;
    private float time;
    private bool hided;

    public override void Init() {
        base.Init();
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.HideDLCNewRecord, new System.Action<GameEvent>(Hide));
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.ShowDLCNewRecord, new System.Action<GameEvent>(Show));
        // Starts inactive until the ShowDLCNewRecord event arrives.
        gameObject.SetActive(false); 
    }

    private void OnDestroy() {
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.HideDLCNewRecord, new System.Action<GameEvent>(Hide));
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.ShowDLCNewRecord, new System.Action<GameEvent>(Show));
    }

    private void PlayParticle(UnityEngine.GameObject obj) {
        UnityEngine.ParticleSystem[] comps = obj.GetComponentsInChildren<UnityEngine.ParticleSystem>(true);
        if(comps != null) {
            for(int i = 0; i < comps.Length; i ++) {
                // Stopping before playing restarts each system from its beginning, even if it is
                // still running from an earlier showing.
                comps[i].Stop(true);
                comps[i].Play(true);
            }
        }
    }

    public override void Show() {
        base.Show();
        time = 0;
        hided = false;
        if(particle) { 
            PlayParticle(particle);
        }
        if(banner) {
            // Restores full scale first, because the shrink at 3.5 seconds leaves the banner at
            // zero for the next showing.
            banner.transform.localScale = UnityEngine.Vector3.one;
            iTween.PunchScale(banner, UnityEngine.Vector3.one * 1.5f, 1);
        }
    }

    private void Update() {
        time += UnityEngine.Time.deltaTime;
        if(time >= 3.5f && !hided) {
            // hided latches so the shrink tween starts once per showing rather than on every frame
            // after 3.5 seconds.
            hided = true;
            iTween.ScaleTo(banner, UnityEngine.Vector3.zero, 1);
        }
        if(time >= 4) { Hide(); }
    }
}
