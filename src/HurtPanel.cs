/*
 * Flashes this object's Image on each PlayerHurt event and fades it out. Show activates the panel
 * and resets a Counter built with 1f. Update then ticks that Counter while the panel is active and
 * switches the panel off once it expires.
 */
using UnityEngine;
using UnityEngine.UI;

public class HurtPanel : MonoSingleton<HurtPanel> {
    private Counter duration;
    private Image splash;

    public Color32 tranparent = new Color32(255, 255, 255, 0);
    public Color32 solider = new Color32(255, 255, 255, 255);

    public override void Init()
    {
        base.Init();
        splash = gameObject.GetComponent<Image>();
        gameObject.SetActive(false);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.PlayerHurt, Show);

        duration = new Counter(1f);
        duration.Clamp();
    }

    void OnDestroy()
    {
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.PlayerHurt, Show);
    }

    void Update()
    {
        if (gameObject.activeInHierarchy)
        {
        	duration.Tick(Time.deltaTime);
            if (duration.IsExpired())
            {
                gameObject.SetActive(false);
            }

            if (splash)
            {
                // Lerps from opaque to transparent by Percent(); e.g. 0.5 gives an alpha of about
                // 127.
                splash.color = Color32.Lerp(solider, tranparent, duration.Percent());
            }
        }
    }

    public void Show(GameEvent evt)
    {
        gameObject.SetActive(true);
        if (duration != null)
        {
            duration.Reset();
        }
    }
}
