using UnityEngine;

/// <summary>
/// Component singleton registered in Awake; GetInstance is null until one has woken.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T _instance;

    private void Awake()
    {
        _instance = this as T;
        Init();
    }

    public virtual void Init()
    {
    }

    public static T GetInstance()
    {
        return _instance;
    }
}
