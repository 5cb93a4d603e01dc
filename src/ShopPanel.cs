/*
 * Runs the power-up shop. Show hides the complete screen if it was open, hides input and builds
 * the list. PowerUpChange and LanguageChange rebuild the list again. The row placed in the scene
 * is the template: extra rows are cloned from it and unused rows are hidden. Each row's button
 * buys its power-up through PowerUpManager. Hide restores input, then either reopens the complete
 * screen or resumes play, depending on what Show found.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShopPanel : Panel<ShopPanel>
{
    /// <summary>
    /// Show sets this, and Hide reads it to choose between returning to the complete screen and
    /// resuming play.
    /// </summary>
    bool fromComplete;
    public GameObject shopItem;
    public Button close;
    List<GameObject> shopItems = new List<GameObject>();
    public override void Init()
    {
        base.Init();
        gameObject.SetActive(false);
        
        GameEventSystem.GetInstance().AddEventListener(SystemEventType.ShowShop, Show);
        GameEventSystem.GetInstance().AddEventListener(SystemEventType.PowerUpChange, OnRefreshShop);
        GameEventSystem.GetInstance().AddEventListener(SystemEventType.LanguageChange, OnRefreshShop);
        EventTriggerListener.Get(close.gameObject).onUp += Hide;
        // The template itself is the first pooled row, so the pool is never empty.
        shopItems.Add(shopItem);
    }

    void RemoveListener()
    {
        for (int i = 0; i < shopItems.Count; i++)
        {
            EventTriggerListener.Get(shopItems[i].GetComponent<ShopItem>().button.gameObject).onUp -= OnConsumeItem;
        }
    }

    void AddListener()
    {
        for (int i = 0; i < shopItems.Count; i++)
        {
            EventTriggerListener.Get(shopItems[i].GetComponent<ShopItem>().button.gameObject).onUp += OnConsumeItem;
        }
    }

    public override void Hide()
    {
        base.Hide();
        GameEventSystem.GetInstance().DispatchEvent(SystemEventType.ShowInput);
        if(fromComplete)
        {
            // fromUI is set before ShowComplete is dispatched.
            Panel<CompletePanel>.GetInstance().fromUI = true;
            GameEventSystem.GetInstance().DispatchEvent(SystemEventType.ShowComplete);
        }
        else
        {
            // Going straight back to play releases the player's brake and switches to in-game
            // sound.
            Player.GetInstance().brake = false;
            SoundManager.GetInstance().ChangeToInGame();
        }
        Panel<FoodPanel>.GetInstance().UpdatePosition();
        Panel<HeartPanel>.GetInstance().UpdatePosition();
        Player.GetInstance().Enable();
    }

    void OnDestroy()
    {
        GameEventSystem.GetInstance().RemoveEventListener(SystemEventType.ShowShop, Show);
        GameEventSystem.GetInstance().RemoveEventListener(SystemEventType.PowerUpChange, OnRefreshShop);
        GameEventSystem.GetInstance().RemoveEventListener(SystemEventType.LanguageChange, OnRefreshShop);
        EventTriggerListener.Get(close.gameObject).onUp -= Hide;
    }

    private void OnRefreshShop(GameEvent evt)
    {
        // Purchase handlers are removed from every row first and re-added at the end, so repeated
        // rebuilds never stack duplicate handlers on a button.
        RemoveListener();
        List<PowerUpItem> items = PowerUpManager.GetInstance().GetCurrentShopingItems();
        int itemCount = items.Count;
        for (int i = 0; i < items.Count; i++)
        {
            // The pool grows only when there are more items than rows. New rows are cloned under
            // the template's parent.
            if (shopItems.Count < i+1)
            {
                shopItems.Add(Instantiate(shopItem, shopItem.transform.parent));
            }
            GameObject item = shopItems[i];
            item.gameObject.SetActive(true);
            ShopItem shopitem = item.gameObject.GetComponent<ShopItem>();
            shopitem.data = items[i];
            shopitem.nameLabel.text = TextManager.GetInstance().GetText(items[i].name);
            shopitem.descLabel.text = TextManager.GetInstance().GetText(items[i].description);
            shopitem.cost.text = items[i].cost.ToString();

            int optionLv = 0;
            PowerUpManager.GetInstance().GetItemOptionLvInGroup(items[i], ref optionLv);
            // With no option level the value becomes -1, and SetStar then hides every star.
            if(optionLv == 0)
            {
                optionLv = -1;
            }
            shopitem.stars.SetStar(optionLv , PowerUpManager.GetInstance().GetItemLevel(items[i]));
            shopitem.maxLabel.gameObject.SetActive(PowerUpManager.GetInstance().IsGainedItemMax(items[i]));
            // A maxed item shows its option name, description and icon, and hides its cost.
            if(shopitem.maxLabel.gameObject.activeSelf)
            {
                shopitem.nameLabel.text = TextManager.GetInstance().GetText(PowerUpManager.GetInstance().GetItemOptionName(items[i]));
                shopitem.descLabel.text = TextManager.GetInstance().GetText(PowerUpManager.GetInstance().GetItemOptionDesc(items[i]));
                shopitem.cost.gameObject.SetActive(false);
                shopitem.costIcon.gameObject.SetActive(false);
            }
            else
            {
                shopitem.cost.gameObject.SetActive(true);
                shopitem.costIcon.gameObject.SetActive(true);
                // The cost icon shifts 17 units left per digit from x 700. A cost of 150 puts it
                // at 649.
                float offset = items[i].cost.ToString().Length  * 17;
                shopitem.costIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2( 700 - offset, shopitem.costIcon.GetComponent<RectTransform>().anchoredPosition.y);
            }
            shopitem.icon.sprite = PowerUpManager.GetInstance().IsGainedItemMax(items[i]) ? PowerUpManager.GetInstance().GetItemOptionIcon(items[i]) : items[i].icon;
            // The button works only when the score covers the cost and the item is not maxed.
            shopitem.button.interactable = ScoreManager.GetInstance().score >= items[i].cost && !PowerUpManager.GetInstance().IsGainedItemMax(items[i]);
        }
        // Rows past the current item count are hidden but kept for reuse.
        for (int i = itemCount;i < shopItems.Count;i++)
        {
            shopItems[i].gameObject.SetActive(false);
        }
        AddListener();
    }

    public override void Show()
    {
        base.Show();
        Panel<FoodPanel>.GetInstance().UpdateShopPosition();
        Panel<HeartPanel>.GetInstance().UpdateShopPosition();
        // This is read before HideComplete is dispatched below.
        fromComplete = Panel<CompletePanel>.GetInstance().gameObject.activeInHierarchy;
        if(fromComplete)
        {
            GameEventSystem.GetInstance().DispatchEvent(SystemEventType.HideComplete);
        }
        GameEventSystem.GetInstance().DispatchEvent(SystemEventType.HideInput);
        // The refresh handler never reads its event, so null is passed.
        OnRefreshShop(null);
        SoundManager.GetInstance().SwitchBgm("Menu");
    }

    void OnConsumeItem(GameObject go)
    {
        // AddListener attaches this to every row, so this check keeps disabled rows from buying.
        if(go.GetComponent<Button>().interactable)
        {
            // The button must be a direct child of the ShopItem row.
            ShopItem row = go.transform.parent.GetComponent<ShopItem>();
            PowerUpManager.GetInstance().PowerUp(row.data);
            SoundManager.GetInstance().PlayUIClick();
        }
    }
}
