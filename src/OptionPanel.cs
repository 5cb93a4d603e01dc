/*
 * Drives the options panel: audio and vibration toggles, player name and ID display, language
 * dropdown, legal and contact links, and logout. Init, called from the base Awake, hides the panel
 * and subscribes to global events; OnDestroy removes the same listeners. Show activates the panel,
 * then fills it through Refresh and RefreshLang and schedules one more bottom-bar layout pass for
 * the end of the frame. The language dropdown relies on its LangItem children being in the same
 * order as the language code array, since an item's list index selects its code.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class OptionPanel : Panel<OptionPanel>
{
    public Button editButton;
    public Text nameValue;
    public Text versionValue;
    public Button music;
    public Button sound;
    public Button vibration;
    public Button backBtn;
    public Button tosBtn;
    public Button ppBtn;
    public Button contactBtn;
    public Button backgroundBtn;
    public GameObject dropDownPanel;
    public Button dropDownButton;
    public Button logoutButton;
    public Image left;
    public Image right;
    /// <summary>
    /// Collected from the dropdown's children, including inactive ones, so each item's index lines
    /// up with the code at the same index in configLangList.
    /// </summary>
    private List<LangItem> langItems;
    private List<string> configLangList;
    public Color langSelectColor;
    public Color langNormalColor;
    public ScrollRect scrollRect;
    public Text idValue;
    /// <summary>
    /// Language codes in dropdown order; ChangeLang and RefreshLang convert between a LangItem
    /// index and a code through this order.
    /// </summary>
    string[] configLang = { "cn", "tw", "en", "ru", "fr", "de", "vi", "esla", "jp", "ko", "th" };
    public override void Init()
    {
        base.Init();
        // Starts hidden; the ShowOption event or a direct Show call makes it visible.
        gameObject.SetActive(false);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.ShowOption, Show);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.HideOption, Hide);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.NameChanged, Refresh);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.LoginPlayfabSuccess, Refresh);
        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.LanguageChange, RefreshLang);
        EventTriggerListener.Get(backBtn.gameObject).onUp += Hide;
        EventTriggerListener.Get(editButton.gameObject).onUp += OnEdit;
        EventTriggerListener.Get(music.gameObject).onUp += OnToogleMusic;
        EventTriggerListener.Get(sound.gameObject).onUp += OnToogleSE;
        EventTriggerListener.Get(vibration.gameObject).onUp += OnToogleShock;
        EventTriggerListener.Get(dropDownButton.gameObject).onUp += OnDropLang;
        EventTriggerListener.Get(backgroundBtn.gameObject).onUp += OnCloseLang;
        EventTriggerListener.Get(tosBtn.gameObject).onUp += OnTermOfService;
        EventTriggerListener.Get(ppBtn.gameObject).onUp += OnPrivancyPolicy;
        EventTriggerListener.Get(contactBtn.gameObject).onUp += OnContact;
        EventTriggerListener.Get(logoutButton.gameObject).onUp += OnLogout;
        configLangList = new List<string>(configLang);
        LangItem[] items = dropDownPanel.GetComponentsInChildren<LangItem>(true);
        langItems = new List<LangItem>(items);
    }
    void OnDestroy()
    {
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.ShowOption, Show);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.HideOption, Hide);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.NameChanged, Refresh);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.LoginPlayfabSuccess, Refresh);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.LanguageChange, RefreshLang);
        EventTriggerListener.Get(backBtn.gameObject).onUp -= Hide;
        EventTriggerListener.Get(editButton.gameObject).onUp -= OnEdit;
        EventTriggerListener.Get(music.gameObject).onUp -= OnToogleMusic;
        EventTriggerListener.Get(sound.gameObject).onUp -= OnToogleSE;
        EventTriggerListener.Get(vibration.gameObject).onUp -= OnToogleShock;
        EventTriggerListener.Get(dropDownButton.gameObject).onUp -= OnDropLang;
        EventTriggerListener.Get(backgroundBtn.gameObject).onUp -= OnCloseLang;
        EventTriggerListener.Get(tosBtn.gameObject).onUp -= OnTermOfService;
        EventTriggerListener.Get(ppBtn.gameObject).onUp -= OnPrivancyPolicy;
        EventTriggerListener.Get(contactBtn.gameObject).onUp -= OnContact;
        EventTriggerListener.Get(logoutButton.gameObject).onUp -= OnLogout;
    }

    void OnLogout(GameObject go)
    {//Logout
        // The guest-login flag is cleared before Logout runs, and the panel closes afterwards.
        MonoSingleton<SoundManager>.GetInstance().PlayUIClick();
        Singleton<GameStatus>.GetInstance().loginWithGuest = 0;
        Singleton<LoginManager>.GetInstance().Logout();
        Hide();
    }

    void OnTermOfService(GameObject go)
    {
        // A locationInChina value of 1 picks the first link; any other value opens the second.
        if (Singleton<GameStatus>.GetInstance().locationInChina == 1)
        {
            Application.OpenURL("http://games.publisher.example/contract.shtml");
        }
        else
        {
            Application.OpenURL("http://www.developer.example/contract/meowoof_termsofservice.shtml");
        }
    }

    void OnPrivancyPolicy(GameObject go)
    {
        if (Singleton<GameStatus>.GetInstance().locationInChina == 1)
        {
            Application.OpenURL("https://privacy.publisher.example/");
        }
        else
        {
            Application.OpenURL("http://www.developer.example/contract/meowoof_privacypolicy.shtml");
        }
    }

    void OnContact(GameObject go)
    {
        MonoSingleton<MessageScrollingBox>.GetInstance().Display(string.Empty, Singleton<TextManager>.GetInstance().GetText("GDPR_text_11"), OnCancel, "GDPR_BUTTON_BACK");
    }

    void OnCloseLang(GameObject go)
    {
        dropDownPanel.gameObject.SetActive(false);
    }

    void OnDropLang(GameObject go)
    {
        // Toggles the dropdown, so a second press on the button closes it again.
        dropDownPanel.gameObject.SetActive(!dropDownPanel.gameObject.activeInHierarchy);
    }

    void OnToogleMusic(GameObject go)
    {
        // The button's interactable flag holds the on/off state: interactable means music plays,
        // so the mute argument is its inverse.
        music.interactable = !music.interactable;
        MonoSingleton<SoundManager>.GetInstance().PlayUIClick();
        MonoSingleton<SoundManager>.GetInstance().SetMusticMute(!music.interactable, true);
    }

    void OnToogleSE(GameObject go)
    {
        sound.interactable = !sound.interactable;
        MonoSingleton<SoundManager>.GetInstance().PlayUIClick();
        MonoSingleton<SoundManager>.GetInstance().SetSoundMute(!sound.interactable);
    }

    void OnToogleShock(GameObject go)
    {
        vibration.interactable = !vibration.interactable;
        MonoSingleton<SoundManager>.GetInstance().PlayUIClick();
        // Stored as 0 when vibration is enabled and 1 when muted, matching the check in Refresh.
        Singleton<GameStatus>.GetInstance().muteVibration = vibration.interactable ? 0 : 1;
    }

    void OnCancel()
    {

    }

    void OnEdit(GameObject go)
    {
        // Offline, the rename flow is not started and a message box appears instead; online, the
        // ShowChangeName event is dispatched.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MonoSingleton<SoundManager>.GetInstance().PlayUIClick();
            MonoSingleton<MessageBox>.GetInstance().Display(Singleton<TextManager>.GetInstance().GetText("text_069"), OnCancel);
            return;
        }
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ShowChangeName);
    }

    void Refresh(GameEvent evt)
    {
        // Skipped while hidden; Show activates the object before calling this so the fields are
        // filled on open.
        if (gameObject.activeInHierarchy)
        {
            string name = Singleton<GameStatus>.GetInstance().playerDisplayName;

            // An empty display name shows placeholder text in a lighter grey (160) instead of the
            // darker grey (84) used for a real name.
            nameValue.text = name == string.Empty ? Singleton<TextManager>.GetInstance().GetText("text_017") : name;
            nameValue.color = name == string.Empty ? new Color32(160, 160, 160, 255) : new Color32(84, 84, 84, 255);
            idValue.text = "ID:" + Singleton<LoginManager>.GetInstance().CharacterID;
            // Reads the stored audio and vibration state back into the buttons' interactable
            // flags, the same encoding the toggle handlers write.
            music.interactable = !MonoSingleton<SoundManager>.GetInstance().muteBGM;
            sound.interactable = !MonoSingleton<SoundManager>.GetInstance().mustSE;
            vibration.interactable = Singleton<GameStatus>.GetInstance().muteVibration == 0;

            ResizeBottomBar();
        }
    }

    /// <summary>
    /// Centres the left separator between the terms button and the privacy text, and the right
    /// separator between that text and the contact button, treating the privacy text as centred at
    /// x = 0.
    /// </summary>
    void ResizeBottomBar()
    {
        // Right edge of the terms button: its x plus half its width.
        float tosPos = tosBtn.GetComponent<RectTransform>().anchoredPosition.x + tosBtn.GetComponent<RectTransform>().sizeDelta.x * 0.5f;
        float contactPos = contactBtn.GetComponent<RectTransform>().anchoredPosition.x - contactBtn.GetComponent<RectTransform>().sizeDelta.x * 0.5f;
        // The measured text width is scaled by 900 over the screen width; on an 1800-pixel-wide
        // screen a width of 200 becomes 100.
        float ratio = 900.0f / Screen.width;
        TextGenerator generator = new TextGenerator();
        TextGenerationSettings settings = ppBtn.GetComponent<Text>().GetGenerationSettings(ppBtn.GetComponent<Text>().rectTransform.rect.size);
        float ppsize = generator.GetPreferredWidth(ppBtn.GetComponent<Text>().text, settings);

        ppsize *= ratio;
        // Left separator x works out to (tosPos − ppsize/2)/2; with tosPos −300 and ppsize 100
        // that gives −300 − (−125) = −175, midway between −300 and −50.
        float leftsize = (tosPos + ppsize * 0.5f) * 0.5f;
        // Mirrors the left side: the right separator lands at (contactPos + ppsize/2)/2, midway
        // between the text's right edge and the contact button.
        float rightsize = (contactPos - ppsize * 0.5f) * 0.5f;
        left.GetComponent<RectTransform>().anchoredPosition = new Vector2(tosPos - leftsize, left.GetComponent<RectTransform>().anchoredPosition.y);
        right.GetComponent<RectTransform>().anchoredPosition = new Vector2(contactPos - rightsize, right.GetComponent<RectTransform>().anchoredPosition.y);
    }

    public void ChangeLang(LangItem item)
    {
        // The clicked item's index selects its code from configLangList.
        int current = langItems.IndexOf(item);
        if (Singleton<TextManager>.GetInstance().prefix != configLangList[current])
        {
            // SetLang runs only when the code differs from the current prefix; the relaunch and
            // event below run either way.
            Singleton<TextManager>.GetInstance().SetLang(configLangList[current]);
        }
        MonoSingleton<SoundManager>.GetInstance().PlayUIClick();
        Singleton<GameFrameWork>.GetInstance().Launch();
        // This panel also listens for LanguageChange, so RefreshLang runs here and closes the
        // dropdown.
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(new GameEvent(SystemEventType.LanguageChange));
        Refresh(null);
    }

    private void RefreshLang(GameEvent evt)
    {
        dropDownPanel.gameObject.SetActive(false);
        // If the current prefix is not in the list the index is −1, so no item is marked selected
        // and the button label is left unchanged.
        int current = configLangList.IndexOf(Singleton<TextManager>.GetInstance().prefix);

        for (int i = 0; i < langItems.Count; i++)
        {
            langItems[i].SetSelect(i == current);

            if (i == current)
            {
                // The dropdown button shows the selected item's LocalText key, translated in the
                // current language.
                dropDownButton.GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(langItems[i].GetComponentInChildren<LocalText>(true).key);
            }
        }

        // Canvases are rebuilt before setting the scroll position so the content size is current,
        // then again so the new position is applied at once.
        Canvas.ForceUpdateCanvases();
        // Scrolls so the selected item is visible: 1 is the top and 0 the bottom; with 11 items,
        // index 5 gives 1 − 5/10 = 0.5.
        scrollRect.verticalNormalizedPosition = 1 - (float)current / (langItems.Count - 1);
        Canvas.ForceUpdateCanvases();
    }

    IEnumerator _DelayResize()
    {
        // Waits until the end of the frame so the freshly shown text has been laid out before the
        // bottom bar is measured again.
        yield return new WaitForEndOfFrame();
        ResizeBottomBar();
    }

    public override void Show()
    {
        // Must run first: Refresh does nothing while inactive, and StartCoroutine needs an active
        // object.
        base.Show();
        // The logout button appears only when the login manager reports that logging out is
        // needed.
        logoutButton.gameObject.SetActive(Singleton<LoginManager>.GetInstance().NeedLogout());

        if (versionValue && Singleton<LoginManager>.GetInstance().GetLoginProxy() != null)
        {
        }

        Refresh(null);
        RefreshLang(null);
        StartCoroutine(_DelayResize());
    }

}
