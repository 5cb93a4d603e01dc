/*
 * Base for panels that keep one static instance of their concrete type, which Awake sets before
 * calling the Init hook. Show and Hide play the open or close sound only when visibility actually
 * changes.
 */
using UnityEngine;

public class Panel<T> : MonoBehaviour where T : Panel<T>
{
    private static T _instance;

    public string SE_close = "Play_UI_Shop_Close";
    public string SE_open = "Play_UI_Shop_Open";

    private void Awake()
    {
        // GetInstance returns null until this runs; a later Awake on another instance replaces it.
        _instance = this as T;
        Init();
    }

    public virtual void Init()
    {
    }

    public virtual void Show()
    {
        if (!gameObject.activeInHierarchy)
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_open);
        }
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        if (gameObject.activeInHierarchy)
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_close);
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Overloads taking GameEvent or GameObject let Show and Hide be registered directly as event
    /// and button handlers.
    /// </summary>
    public virtual void Show(GameEvent evt)
    {
        Show();
    }

    public virtual void Hide(GameEvent evt)
    {
        Hide();
    }

    public virtual void Hide(GameObject go)
    {
        MonoSingleton<SoundManager>.GetInstance().PlayUIClick();
        Hide();
    }

    public static T GetInstance()
    {
        return _instance;
    }
}
