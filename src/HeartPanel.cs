/*
 * Draws the player's hit points as two rows of cloned icons: slot icons for the current maximum
 * and life icons for the points left. Init seeds each list with its template object and records
 * the row's anchored position. Update then clones one icon per list per frame until each list
 * reaches maxHitPointLimit. It redraws a row only when the cached maxHitPoint or realHitPoint
 * differs from the Player's. The two caches are linked: any change to the slot row resets hit to
 * -1, so the life row is redrawn on the same frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class HeartPanel : Panel<HeartPanel> 
{
    public GameObject lifeObj;
    public GameObject slotObj;

    private List<GameObject> lifes = new List<GameObject>();
    private List<GameObject> slots = new List<GameObject>();

    private Vector2 original;

    private int slot = -1;
    private int hit = -1;

    public override void Init()
    {
        base.Init();

        lifes.Add(lifeObj);
        slots.Add(slotObj);

        // Both rows are placed from this one value, taken from the life row's parent, so
        // UpdatePosition and UpdateShopPosition can restore or offset them.
        original = lifeObj.transform.parent.GetComponent<RectTransform>().anchoredPosition;
        UpdatePosition();

        Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.HideHitpoint, OnHidePanel);
    }

    void Start()
    {
        gameObject.SetActive(!MonoSingleton<ProcedureManager>.GetInstance().looped);
    }

    void OnHidePanel(GameEvent obj)
    {
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.HideHitpoint, OnHidePanel);
    }

    public void UpdatePosition() 
    {
        if (Singleton<GameFrameWork>.GetInstance().IsTallPhone())
        {
            lifeObj.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(original.x, original.y - 50f);
            slotObj.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(original.x, original.y - 50f);
        }
        else
        {
            lifeObj.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(original.x, original.y);
            slotObj.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(original.x, original.y);
        }
    }

    public void UpdateShopPosition()
    {
        lifeObj.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(original.x + 20f, -250f);
        slotObj.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(original.x + 20f, -250f);
    }

    void Update() 
    {
        // One clone per frame, so with a limit of 5 the rows fill in over four frames after Init.
        if (lifes.Count < MonoSingleton<Player>.GetInstance().maxHitPointLimit)
        {
            lifes.Add(Instantiate(lifeObj, lifeObj.transform.parent));
        }

        if (slots.Count < MonoSingleton<Player>.GetInstance().maxHitPointLimit)
        {
            slots.Add(Instantiate(slotObj, slotObj.transform.parent));
            hit = -1;
        }

        if (slot != MonoSingleton<Player>.GetInstance().maxHitPoint)
        {
            slot = MonoSingleton<Player>.GetInstance().maxHitPoint;

            for (int i = 0; i < slot; i++ )
            {
                if (i < slots.Count)
                {
                    slots[i].gameObject.SetActive(true);
                }
            }

            for (int i = slot; i < slots.Count; i++ )
            {
                if (i < slots.Count)
                {
                    slots[i].gameObject.SetActive(false);
                }
            }

            hit = -1;
        }

        if (hit != MonoSingleton<Player>.GetInstance().realHitPoint)
        {
            for (int i = 0; i < lifes.Count; i++)
            {
                // A life icon still shown at an index at or above the new count is the one just
                // lost; e.g. going from 3 to 2 punches slot 2, then the line below hides life 2.
                if (lifes[i].gameObject.activeInHierarchy && i >= MonoSingleton<Player>.GetInstance().realHitPoint)
                {
                    iTween.PunchScale(slots[i].gameObject, Vector3.one * 0.2f, 1f);
                }

                lifes[i].gameObject.SetActive(i < MonoSingleton<Player>.GetInstance().realHitPoint && i < MonoSingleton<Player>.GetInstance().maxHitPoint);
            }

            hit = MonoSingleton<Player>.GetInstance().realHitPoint;
        }
    }


}
