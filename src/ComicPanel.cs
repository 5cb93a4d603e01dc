/*
 * Shows one page at a time by activating only the page whose index equals page. Each ShowComic
 * resets page and the loading flag, and each tap advances the index. Once loading is set, further
 * taps are ignored, so LoadGame runs once per showing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opening comic, shown on ShowComic over the menu: each tap turns a page, and the tap after the
/// last page loads the game.
/// </summary>
public class ComicPanel : Panel<ComicPanel>
{
    public List<GameObject> pages = new List<GameObject>();
    public Button tapButton;
    int page;
    bool loading;

    public override void Init()
    {
        base.Init();
        gameObject.SetActive(false);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.ShowComic, Show);
        EventTriggerListener.Get(tapButton.gameObject).onUp += OnTap;
    }

    void OnDestroy()
    {
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.ShowComic, Show);
        EventTriggerListener.Get(tapButton.gameObject).onUp -= OnTap;
    }

    public override void Show()
    {
        base.Show();
        page = 0;
        loading = false;
        ShowPage();
    }

    void ShowPage()
    {
        for (int i = 0; i < pages.Count; i++)
        {
            pages[i].SetActive(i == page);
        }
    }

    void OnTap(GameObject go)
    {
        if (loading)
        {
            return;
        }
        // With three pages, taps 1 and 2 show pages 1 and 2. Tap 3 makes page 3, which is past the
        // end, so loading starts. With no pages at all, the first tap loads straight away.
        page++;
        if (page < pages.Count)
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySound("Play_UI_Page", false, gameObject);
            ShowPage();
        }
        else
        {
            loading = true;
            MonoSingleton<SoundManager>.GetInstance().PlayUIConfirm();
            Panel<LaunchPanel>.GetInstance().LoadGame();
        }
    }
}
