/// <summary>
/// Plain-class singleton: the instance is created on first use and Init runs once.
/// </summary>
public class Singleton<T> where T : Singleton<T>, new()
{
    private static T _instance;

    public static T GetInstance()
    {
        if (_instance == null)
        {
            _instance = new T();
            _instance.Init();
        }
        return _instance;
    }

    public virtual void Init()
    {
    }
}
