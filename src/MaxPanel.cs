/*
 * Pops up a panel with a sprite and localized text, plays a level-up sound, restarts all child
 * particle systems and fires the Animator's "Enter" if there is one. The close button's release
 * hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaxPanel : Panel<MaxPanel>
{
    public Button close;
    public Image icon;
    public Text label;

    string SE_display = "Play_UI_LevelUp";
    public override void Init()
    {
        base.Init();
        gameObject.SetActive(false);
        EventTriggerListener.Get(close.gameObject).onUp += Hide;
    }

    void OnDestroy()
    {
        EventTriggerListener.Get(close.gameObject).onUp -= Hide;
    }

    public void Display(Sprite source,string key)
    {
        // GetComponentsInChildren skips inactive objects, so the particle lookup has to run after
        // Show.
        Show();
        icon.sprite = source;
        label.text = Singleton<TextManager>.GetInstance().GetText(key);
        MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_display);
        var particals = GetComponentsInChildren<ParticleSystem>();
        if (particals != null)
        {
            for (int i = 0; i < particals.Length; i++)
            {
                var item = particals[i];
                // Stop then Play restarts each effect from its beginning, even if it is still
                // playing from an earlier Display.
                item.Stop();
                item.Play();
            }
        }
        if(GetComponent<Animator>())
        {
            GetComponent<Animator>().SetTrigger("Enter");
        }
    }
}
