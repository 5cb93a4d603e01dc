/*
 * Each frame, handles Escape by hiding an open shop, asking to quit while a result or leaderboard
 * panel is showing, or otherwise dispatching a pause event. It also reports one release to the
 * player whenever m_isInRelease has been left false.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputManager : MonoSingleton<InputManager>
{
    Player player;
    [HideInInspector]
    public InputButton inputButton;
    Vector2 tapPosition;
    float pressedTime = 0;
    Vector2 lastPressedPosition = Vector2.zero;
    Vector2 pressedBasePosition = Vector2.zero;
    float fps = 30f;
    [HideInInspector]
    public bool m_isInRelease = true;
    [HideInInspector]
    public bool allowSwipe = true;

    void Start()
    {
        player = GetComponent<Player>();
    }

    void OnConfirm()
    {
        Application.Quit();
    }

    void OnCancel()
    {
        Singleton<GameFrameWork>.GetInstance().ResumeGame();
    }

    void Update()
    {
        bool isInRelease = true;

        // Escape is handled only when UIManager.ProcessExit returns false and the complete, shop
        // and game-over panels all exist.
        if (Input.GetKeyDown(KeyCode.Escape) && !UIManager.ProcessExit() && Panel<CompletePanel>.GetInstance() != null && Panel<ShopPanel>.GetInstance() != null &&
            Panel<GameOverPanel>.GetInstance() != null)
        {
            if (Panel<ShopPanel>.GetInstance().gameObject.activeInHierarchy)
            {
                Panel<ShopPanel>.GetInstance().Hide();
                return;
            }
            if (Panel<CompletePanel>.GetInstance().gameObject.activeInHierarchy ||
                Panel<GameOverPanel>.GetInstance().gameObject.activeInHierarchy ||
                Panel<LeaderBoardPanel>.GetInstance().gameObject.activeInHierarchy ||
                Panel<WinPanel>.GetInstance().gameObject.activeInHierarchy)
            {
                // Confirming quits the application, and cancelling resumes the game that is paused
                // on the next line.
                MonoSingleton<MessageBox>.GetInstance().Display(Singleton<TextManager>.GetInstance().GetText("text_089"), OnConfirm, OnCancel);
                Singleton<GameFrameWork>.GetInstance().PauseGame();
                return;
            }
            else
            {
                Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.PauseGame);
            }
        }

        // isInRelease is always true here, so OnReleased fires once after m_isInRelease was set
        // false, and the flag is then reset to true.
        if (!m_isInRelease && isInRelease)
        {
            MonoSingleton<Player>.GetInstance().OnReleased();
        }

        m_isInRelease = isInRelease;
    }
}
