/*
 * Runs the pause menu. It opens on a PauseGame event and pauses the game, and it closes on
 * ResumeGame. Continue resumes play at once. Restart and exit first ask for confirmation in a
 * message box, then resume the framework, hide the panel, and reload the level or load another
 * scene. When autoSave is on, restart restores recorded values and exit saves progress. OnDestroy
 * removes every button handler and event listener that Init adds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class PausePanel : Panel<PausePanel>
{
    public Button continueBtn;
    public Button restartBtn;
    public Button exitBtn;

    public override void Init()
    {
        base.Init();
        // The panel starts hidden and opens only through Show, either from the PauseGame event or
        // a direct call.
        gameObject.SetActive(false);
        EventTriggerListener.Get(continueBtn.gameObject).onUp += OnContinueGame;
        EventTriggerListener.Get(restartBtn.gameObject).onUp += OnRestartGame;
        EventTriggerListener.Get(exitBtn.gameObject).onUp += OnExitGame;
        // Show and Hide are registered as listeners by method, so OnDestroy must remove them with
        // the same methods.
        GameEventSystem.GetInstance().AddEventListener(SystemEventType.PauseGame, Show);
        GameEventSystem.GetInstance().AddEventListener(SystemEventType.ResumeGame, Hide);
    }

    public override void Show()
    {
        base.Show();
        // Pausing lives in Show, so every path that opens the panel also pauses the game.
        GameFrameWork.GetInstance().PauseGame();
    }

    private void OnContinueGame(GameObject go)
    {
        SoundManager.GetInstance().PlayUIClick();
        GameFrameWork.GetInstance().ResumeGame();
        Hide();
    }

    private void DoRestartGame()
    {
        Panel<HintPanel>.GetInstance().Hide();
        Panel<TutorialPanel>.GetInstance().Hide();
        SoundManager.GetInstance().PlayUIClick();
       
        // The player is flagged dead before anything is restored or reloaded.
        Player.GetInstance().isDead = true;
        // With autoSave, score and hp go back to the recorded food and hp before Reload. The score
        // is written to both GameStatus and ScoreManager.
        if (ProcedureManager.GetInstance().autoSave)
        {
            GameStatus.GetInstance().score = ProcedureManager.GetInstance().GetRecordFood();
            ScoreManager.GetInstance().score = ProcedureManager.GetInstance().GetRecordFood();
            GameStatus.GetInstance().hp = ProcedureManager.GetInstance().GetRecordHp();
        }
        // The game is resumed and the panel hidden before Reload runs.
        GameFrameWork.GetInstance().ResumeGame();
        Hide();
        ProcedureManager.GetInstance().Reload();
    }

    /// <summary>
    /// This is the cancel callback for both confirmation boxes. It does nothing, so the panel stays
    /// open and the game stays paused.
    /// </summary>
    private void DoCancel()
    {

    }

    private void OnRestartGame(GameObject go)
    {
        SoundManager.GetInstance().PlayUIClick();
        // DoRestartGame runs only if the player confirms the "text_013" box.
        MessageBox.GetInstance().Display(TextManager.GetInstance().GetText("text_013"),DoRestartGame,DoCancel);
    }

    private void DoExitGame()
    {
        Panel<TutorialPanel>.GetInstance().Hide();
        GameFrameWork.GetInstance().ResumeGame();
        Hide();
        SoundManager.GetInstance().PlayUIClick();
        // Both branches hide the hint panel and end the tutorial. Only the autoSave branch also
        // records and saves progress and power-ups.
        if (ProcedureManager.GetInstance().autoSave)
        {
            Panel<HintPanel>.GetInstance().Hide();
            TutorialManager.GetInstance().EndTutorial();
            ProcedureManager.GetInstance().RecordIfNeed();
            ProcedureManager.GetInstance().Save();
            PowerUpManager.GetInstance().Save();
        }
        else
        {
            Panel<HintPanel>.GetInstance().Hide();
            TutorialManager.GetInstance().EndTutorial();
        }
        // Loads the scene at build index 1.
        SceneManager.LoadScene(1);
    }

    private void OnExitGame(GameObject go)
    {
        SoundManager.GetInstance().PlayUIClick();
        MessageBox.GetInstance().Display(TextManager.GetInstance().GetText("text_012"), DoExitGame, DoCancel);
    }

    void OnDestroy()
    {
        EventTriggerListener.Get(continueBtn.gameObject).onUp -= OnContinueGame;
        EventTriggerListener.Get(restartBtn.gameObject).onUp -= OnRestartGame;
        EventTriggerListener.Get(exitBtn.gameObject).onUp -= OnExitGame;
        GameEventSystem.GetInstance().RemoveEventListener(SystemEventType.PauseGame, Show);
        GameEventSystem.GetInstance().RemoveEventListener(SystemEventType.ResumeGame, Hide);
    }
}
