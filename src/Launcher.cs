/*
 * Boots the game from the launch scene and checks the Escape key every frame, showing a quit
 * prompt that pauses the game until the player picks an answer.
 */
using UnityEngine;

public class Launcher : MonoBehaviour
{

    // Use this for initialization
    void Awake()
    {
        // Keeps the device screen from dimming while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // The static inited flag makes the persistent UI and sound setup happen only once; later
        // loads of this scene just switch to the menu music.
        if (GameFrameWork.inited == false)
        {
            GameObject newGo = GameObject.Instantiate(Resources.Load("Prefabs/UI/Common_cn") as GameObject);

            GameFrameWork.inited = true;
            DontDestroyOnLoad(newGo);
            if (MonoSingleton<SoundManager>.GetInstance() == null)
            {
                newGo.AddComponent<SoundManager>();
            }
            MonoSingleton<SoundManager>.GetInstance().InitSoundBank("All_In_One");
        }
        else
        {
            MonoSingleton<SoundManager>.GetInstance().SwitchBgm("Menu");
        }



        GameFrameWork.GetInstance().Launch();
    }

    float lastTapTime = -1;

    // Update is called once per frame
    void Update()
    {
        if (!Singleton<LoginManager>.GetInstance().Valide) {
            Singleton<LoginManager>.GetInstance().Tick();
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // A false return shows the quit dialog and pauses the game; OnCancel resumes it.
            if (!UIManager.ProcessExit())
            {
                MonoSingleton<MessageBox>.GetInstance().Display(TextManager.GetInstance().GetText("text_089"), OnConfirm, OnCancel);
                GameFrameWork.GetInstance().PauseGame();
            }
        }
    }

    void OnConfirm()
    {
        Application.Quit();
    }

    void OnCancel()
    {
        GameFrameWork.GetInstance().ResumeGame();
    }

    void OnGUI() { 
    }

}
