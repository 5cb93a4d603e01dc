/*
 * Builds a level from a chain of prefab segments that the ProcedureSegmentCreator names, and
 * tracks the player's progress along it. Update ticks timers and, on each check interval, calls
 * UpdateSegments and starts the _GenerateSegments coroutine. UpdateSegments finds the segment the
 * player is in, advances progress and destroys old segments. _GenerateSegments loads and chains
 * new prefabs so a small window of segments exists around the player. Progress lives in static
 * fields (visit index, checkpoint seq, food, HP, scene type, alive flag) so it survives the scene
 * reloads done by Reload, ForwardSequence and BackwardSequence; Start reads it back, through Load
 * from GameStatus when autoSave is on, before OnSegmentCreated spawns the player and fires the
 * loading events. Looped mode (GameStatus.loopMode 1) turns off autoSave, widens the window and
 * picks segments by distance through MiniGameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// Reached through MonoSingleton&lt;ProcedureManager&gt;.GetInstance(), including from the static
/// Reset; instance fields start over with each scene load while the static progress fields carry
/// over.
/// </summary>
public class ProcedureManager : MonoSingleton<ProcedureManager>
{
	/// <summary>
	/// Live segments in world order, oldest at index 0: _GenerateSegments appends at the tail and
	/// UpdateSegments destroys from the front, so positions in this list are not seq values.
	/// </summary>
	private List<ProcedureSegment> segments = new List<ProcedureSegment>();
	/// <summary>
	/// Init and Start both set this to the opposite of looped; when false, Load starts fresh and
	/// SaveTime, OnPlayerDied and both sequence jumps return early.
	/// </summary>
	[HideInInspector]
	public bool autoSave = true;

    public string version = "0.5.4";

    /// <summary>
    /// Number of segments kept before and after the current one.
    /// </summary>
    public int maginSize = 1;

    /// <summary>
    /// Position of the first segment when the list is empty; later segments chain from the previous
    /// tail's exit.
    /// </summary>
    public Vector3 originalPosition = Vector3.zero;
    /// <summary>
    /// Resources folder prefix; the creator's part name is appended to it for Resources.LoadAsync.
    /// </summary>
    public string dataPath = "Prefabs/Segment/";
    /// <summary>
    /// Gates the setup in Start, all per-frame work in Update and ForwardSequence; when false,
    /// Start only mutes the music.
    /// </summary>
    public bool activated = false;

    /// <summary>
    /// Set from GameStatus.loopMode in Init; looped runs pick segments by distance, keep a wider
    /// window and skip server scoring and most saving.
    /// </summary>
    public bool looped = false;

	[HideInInspector]
	public bool miniGame = false;

    /// <summary>
    /// In looped mode, when assigned, Start replaces the whole sequenceData list with this one
    /// entry.
    /// </summary>
    public GameObject loopSequence;

	public List<GameObject> sequenceData = new List<GameObject>();

    /// <summary>
    /// Floor for the starting sequence: Start and LoadRecordInformation raise visit and record
    /// indices to at least this value.
    /// </summary>
    public int defaultSequence = 0;

    /// <summary>
    /// Seq of the segment the player spawns in; OnSegmentCreated compares each new segment to it.
    /// </summary>
    private int startSequence = 0;    

    /// <summary>
    /// Instance of the SceneClose prefab that UpdateSegments parks at the first live segment's
    /// entrance.
    /// </summary>
    private GameObject closingObj;

    /// <summary>
    /// List position (not seq) of the segment the player is in; drives the Get*Segment methods, the
    /// generation window and trimming.
    /// </summary>
    private int visualSegmentIndex = 0;
    /// <summary>
    /// Static so it outlives scene reloads: seq of the furthest segment reached in this visit,
    /// rolled back to recordIndex on death.
    /// </summary>
    private static int visitIndex = 0;

    /// <summary>
    /// A segment is record,when the player reach the checkpointer.
    /// </summary>
    private static int recordIndex = 0;
    /// <summary>
    /// Food, HP and scene type as they were at the last recorded checkpoint; Start restores score
    /// and HP from them after a death when autoSave is on.
    /// </summary>
    private static int recordHp = 1;
    private static int recordFood = 0;
    private static int recordSceneType = 0;
    /// <summary>
    /// Count of segments instantiated by this instance; IsFirstSegment tests it against 1.
    /// </summary>
    private int generatedIndex = 0;
    /// <summary>
    /// False while a _GenerateSegments coroutine runs, so Update does not start a second one.
    /// </summary>
    private bool finishedGen =true;
    /// <summary>
    /// False after a death, Reload or ToCamp, so the next Start resumes at the checkpoint;
    /// OnGameLoaded and the sequence jumps set it back to true.
    /// </summary>
    private static bool visitInAlive = true;
	/// <summary>
	/// Seconds since the player last reached a new segment; UpdateSegments logs it with
	/// complete_part and then zeroes it.
	/// </summary>
	[HideInInspector]
    public float time = 0;
	/// <summary>
	/// Seconds since leaving the last checkpoint segment; Record compares it with the estimate to
	/// get the time score.
	/// </summary>
	[HideInInspector]
	public float timeDuringCheckPointer = 0;
	/// <summary>
	/// Sum of estimateTime over the segments entered since the last checkpoint, added only in
	/// non-looped runs.
	/// </summary>
	[HideInInspector]
    public float timeEstimateFromCheckPointer = 0;
	/// <summary>
	/// Enter-to-exit length of the non-checkpoint segments passed since the last checkpoint.
	/// </summary>
	[HideInInspector]
    public float distanceFromCheckPointer = 0;
    /// <summary>
    /// Ticks while activated; SaveTime moves its total into GameStatus.playTime and resets it.
    /// </summary>
    private Counter playTimeDuration = new Counter(1f);
    /// <summary>
    /// Interval between segment checks in Update: 1 second, 2 in looped mode, and int.MaxValue
    /// after ExitDLC.
    /// </summary>
    private Counter checkRate = new Counter(1f);

    //camera link
    private Vector3 leftLinkPos = Vector3.zero;
    /// <summary>
    /// Both link positions are only stored here and read back through the Set/Get methods below.
    /// </summary>
    private Vector3 rightLinkPos = Vector3.zero;

    /// <summary>
    /// Returns the static progress to a fresh-run state; recordIndex is reset to defaultSequence
    /// only when an instance exists, otherwise it keeps its old value.
    /// </summary>
    public static void Reset()
    {
        ProcedureManager.visitIndex = 0;
        Singleton<GameStatus>.GetInstance().playerVisitIndex = visitIndex;
        if (MonoSingleton<ProcedureManager>.GetInstance())
        {
            ProcedureManager.recordIndex = MonoSingleton<ProcedureManager>.GetInstance().defaultSequence;
        }
        ProcedureManager.recordSceneType = 0;
        // Food restarts at the ScoreManager default and HP at 1.
        ProcedureManager.recordFood = Singleton<ScoreManager>.GetInstance().defaultScore;
        ProcedureManager.recordHp = 1;
        ProcedureManager.visitInAlive = true;
    }

    /// <summary>
    /// Returns the live list itself, so callers see later appends and removals.
    /// </summary>
    public List<ProcedureSegment> GetAllSegments()
    {
        return segments;
    }

    public int GetRecordHp()
    {
        return ProcedureManager.recordHp;
    }

    public int GetRecordFood()
    {
        return ProcedureManager.recordFood;
    }

    /// <summary>
    /// Boss position as a fraction of the full sequence, e.g. boss index 30 with total 120 gives
    /// 0.25.
    /// </summary>
    public float GetBossSegPercent(int boss)
    {
        int index = Singleton<ProcedureSegmentCreator>.GetInstance().GetBossSegmentIndex(boss);
        int total = Singleton<ProcedureSegmentCreator>.GetInstance().total;

        return (float)index / (float)total;
    }

    /// <summary>
    /// Current seq over the creator's total, e.g. seq 25 of 100 gives 0.25; 0 until a current
    /// segment exists.
    /// </summary>
    public float GetTotalPercent()
    {
        if (GetCurrentSegment())
        {
            int cur = GetCurrentSegment().seq;
            int total = Singleton<ProcedureSegmentCreator>.GetInstance().total;
            return (float)cur / (float)total;
        }
        return 0;
    }

    /// <summary>
    /// Fraction of the way from the previous camp to the next: prev 10, next 20, seq 14 gives 4/10
    /// = 0.4. Returns 0.5 when the creator or segment is missing, when next is not past prev, or
    /// when seq equals the next camp index.
    /// </summary>
    public float GetPercentDuringCamp()
    {
        if (Singleton<ProcedureSegmentCreator>.GetInstance() != null && GetCurrentSegment() != null)
        {
            int nextCamp = Singleton<ProcedureSegmentCreator>.GetInstance().GetNextCampIndex(GetCurrentSegment().seq);
            int prevCamp = Singleton<ProcedureSegmentCreator>.GetInstance().GetPrevCampIndex(GetCurrentSegment().seq);
            if (nextCamp > prevCamp && nextCamp != GetCurrentSegment().seq)
            {
                return (float)((GetCurrentSegment().seq - prevCamp)) / (float)((nextCamp - prevCamp));
            }
        }

        return 0.5f;
    }

    public int GetRemainBossCnt()
    {
        if (Singleton<ProcedureSegmentCreator>.GetInstance() != null)
        {
            return Singleton<ProcedureSegmentCreator>.GetInstance().GetRemainBossCnt(GetCurrentSegment().seq);
        }
        return 0;
    }


    /// <summary>
    /// Neighbours of visualSegmentIndex in the list; null when out of range, e.g. GetPrevSegment at
    /// index 0 or GetNextSegment at the tail.
    /// </summary>
    public ProcedureSegment GetPrevSegment()
    {
        ProcedureSegment prev = null;
        int prevIndex = visualSegmentIndex - 1;
        if (prevIndex >= 0 && prevIndex < segments.Count)
        {
            prev = segments[prevIndex];
        }
        return prev;
    }

    public ProcedureSegment GetNextSegment()
    {
        ProcedureSegment next = null;
        int nextIndex = visualSegmentIndex + 1;
        if (nextIndex >= 0 && nextIndex < segments.Count)
        {
            next = segments[nextIndex];
        }
        return next;
    }

    /// <summary>
    /// Null when the list is empty or visualSegmentIndex is out of range; most queries above guard
    /// on this.
    /// </summary>
    public ProcedureSegment GetCurrentSegment()
    {
        ProcedureSegment current = null;

        if (visualSegmentIndex >= 0 && visualSegmentIndex < segments.Count)
        {
            current = segments[visualSegmentIndex];
        }
        return current;
    }

    /// <summary>
    /// Oldest live segment, which UpdateSegments uses to place the closing object.
    /// </summary>
    public ProcedureSegment GetFirstSegment()
    {
        ProcedureSegment current = null;

        if (segments.Count > 0)
        {
            current = segments[0];
        }

        return current;
    }

	/// <summary>
	/// Records only when the current segment holds a checkpoint and is not already the recorded
	/// seq, so repeated calls inside the same camp do nothing.
	/// </summary>
	public void RecordIfNeed()
	{
		if (GetCurrentSegment() != null)
		{
			if (GetCurrentSegment().checkPointerLoader != null)
			{
				if (ProcedureManager.recordIndex != GetCurrentSegment().seq)
				{
			        Record();	
				}
			}
		}
	}

    /// <summary>
    /// Always adds a PlayerRecord entry for the current seq; the static snapshot, best score,
    /// accumulators and server save change only when that seq is new.
    /// </summary>
    public void Record()
    {
        if (GetCurrentSegment() != null)
        {
            // Rewards finishing under the estimate: estimate 40 s, spent 31.6 s gives round(8.4) =
            // 8, times 3 = 24; running over the estimate gives 0.
            int timeScore = Mathf.Max(Mathf.RoundToInt(timeEstimateFromCheckPointer - timeDuringCheckPointer), 0) * 3;
            // Food collected since the last snapshot; recordFood is moved up below, so the next
            // checkpoint counts from here.
            int foodScore = Singleton<ScoreManager>.GetInstance().score - ProcedureManager.recordFood;
            int totalScore = timeScore + foodScore;
            MonoSingleton<PlayerRecord>.GetInstance().AddRecord(GetCurrentSegment().seq, foodScore, this.timeDuringCheckPointer,
                                                                totalScore);

            if (ProcedureManager.recordIndex != GetCurrentSegment().seq)
            {
                ProcedureManager.recordIndex = GetCurrentSegment().seq;
                ProcedureManager.recordFood = Singleton<ScoreManager>.GetInstance().score;
                ProcedureManager.recordHp = MonoSingleton<Player>.GetInstance().realHitPoint;
                if (GetCurrentSegment() != null)
                {
                    ProcedureManager.recordSceneType = (int)GetCurrentSegment().scene;
                }

                // Queried after recordIndex has moved to the seq whose entry was just added.
                int total = MonoSingleton<PlayerRecord>.GetInstance().GetTotalScore(GetLastRecordIndex());

                int bestScore = Singleton<GameStatus>.GetInstance().bestScore;
                if (total > bestScore)
                {
                    Singleton<GameStatus>.GetInstance().bestScore = total;
                }
                // Running totals across checkpoints, sent along with the server save.
                Singleton<GameStatus>.GetInstance().foodScoreAcc = Singleton<GameStatus>.GetInstance().foodScoreAcc + foodScore;
                Singleton<GameStatus>.GetInstance().timeScoreAcc = Singleton<GameStatus>.GetInstance().timeScoreAcc + timeScore;
                Debug.Log("Save Score to Server ----->>>>");
                Debug.Log("Distance From CheckPointer " + distanceFromCheckPointer);
                Debug.Log("Time During CheckPointer " + timeDuringCheckPointer);
                Debug.Log("Est Time From CheckPointer " + timeEstimateFromCheckPointer);
                Debug.Log("ID " + ProcedureManager.recordIndex);
                Debug.Log(" -----<<<<<");
                // Looped runs skip the analytics event and the server score.
                if (!looped)
                {
                    Singleton<LoginManager>.GetInstance().RecordEvent("enter_camp", "Type", "camp", "Food", foodScore, "Part", GetCurrentSegment().seq);
                    Singleton<LoginManager>.GetInstance().SaveScore(total,
                                                                    Singleton<GameStatus>.GetInstance().foodScoreAcc,
                                                                    Singleton<GameStatus>.GetInstance().timeScoreAcc,
                                                                    MonoSingleton<Player>.GetInstance().tapedCnt,
                                                                    recordIndex,
                                                                    (int)this.distanceFromCheckPointer,
                                                                    (int)this.timeDuringCheckPointer);
                }

                // The tap count is cleared after each new checkpoint, so each save reports taps
                // since the previous one.
                MonoSingleton<Player>.GetInstance().tapedCnt = 0;
            }
        }
    }

    /// <summary>
    /// Pays from the checkpoint food when it covers the cost; otherwise from the live score:
    /// recordFood 5, score 12, cost 8 gives recordFood 12 - 8 = 4. If neither covers it, recordFood
    /// is unchanged.
    /// </summary>
    public void ConsumeScore(int cost)
    {
        if (ProcedureManager.recordFood >= cost)
        {
            ProcedureManager.recordFood = ProcedureManager.recordFood - cost;
        }
        else if (Singleton<ScoreManager>.GetInstance().score >= cost)
        {
            ProcedureManager.recordFood = Singleton<ScoreManager>.GetInstance().score - cost;
        }
        // HP is snapshotted as well and the record copied into GameStatus fields; GameStatus.Save
        // is not called here.
        ProcedureManager.recordHp = MonoSingleton<Player>.GetInstance().realHitPoint;
        SaveRecordInformation();
    }

    public int GetCurrentVisitedIndex()
    {
        return ProcedureManager.visitIndex;
    }

    public int GetLastRecordIndex()
    {
        return ProcedureManager.recordIndex;
    }

    public List<int> GetSpecialSequence()
    {
        return Singleton<ProcedureSegmentCreator>.GetInstance().specials;
    }

    public override void Init()
    {
        base.Init();
        // Looped mode comes from GameStatus and turns saving off, before Start runs Load.
        looped = Singleton<GameStatus>.GetInstance().loopMode == 1;
        this.autoSave = !looped;
    }

    void Start()
    {
        this.autoSave = !looped;

        // Load must run before startSequence is computed, because it restores visitIndex, the
        // alive flag and the record from GameStatus.
        Singleton<ProcedureSegmentCreator>.GetInstance().looped = looped;
        Load();

        Singleton<EffectLib>.GetInstance().Load();

        // Primes the check counter by setting its duration to its length.
        this.checkRate.duration = this.checkRate.length;
        visualSegmentIndex = 0;

        // Resume at the visited seq but never below defaultSequence; replaced by recordIndex below
        // after a death.
        startSequence = Mathf.Max(defaultSequence, ProcedureManager.visitIndex);

		// The inspector value is overridden: one segment each side of the player, two in looped
		// mode.
		maginSize = 1;

		if (looped)
		{
			maginSize = 2;
		}

		if (looped)
		{
			// Replacing the counter in looped mode discards the priming above.
			checkRate = new Counter(2);
		}

        if (activated)
        {
            // The closing object starts hidden; UpdateSegments shows and moves it.
            closingObj = Object.Instantiate(Resources.Load("Prefabs/System/SceneClose") as GameObject);
            if (closingObj)
            {
                closingObj.gameObject.SetActive(false);
            }

            // The same three listeners are removed in OnDestroy.
            Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.PlayerDied, this.OnPlayerDied);
            Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.LoadingComplete, this.OnGameLoaded);
            Singleton<GameEventSystem>.GetInstance().AddEventListener(SystemEventType.LoadingCompleteInCamp, this.OnGameLoaded);

            // LoadingStart goes out before any segment exists; OnSegmentCreated later sends
            // LoadingComplete or LoadingCompleteInCamp.
            Singleton<GameEventSystem>.GetInstance().DispatchEvent(new GameEvent(SystemEventType.LoadingStart));

            ProcedureManager.visitIndex = Mathf.Max(ProcedureManager.visitIndex, defaultSequence);

            if (looped && loopSequence)
            {
            	sequenceData.Clear();
            	sequenceData.Add(loopSequence);
            }

            // The creator receives the sequence list and is asked to extend it by 100 before
            // Update first selects a segment.
            Singleton<ProcedureSegmentCreator>.GetInstance().SetSequenceList(sequenceData);
            Singleton<ProcedureSegmentCreator>.GetInstance().ExtentSequenceBy(100);

            // After a death or Reload with saving on, the run restarts at the recorded checkpoint
            // with the food and HP stored there.
            if (!visitInAlive)
            {
                if (autoSave)
                {
                    this.startSequence = recordIndex;
                    Singleton<ScoreManager>.GetInstance().score = ProcedureManager.recordFood;
                    MonoSingleton<Player>.GetInstance().realHitPoint = ProcedureManager.recordHp;
                }
            }
            if (!looped)
            {
                Singleton<LoginManager>.GetInstance().RecordEvent("game_start", "Type", "startGame", "Part", this.startSequence);
            }
            else
            {
                Singleton<LoginManager>.GetInstance().RecordEvent("game_dlc", "Type", "game_dlc", "Part", 0);
            }
            // Seeds the creator's generated index one below the start sequence, never below 0;
            // _GenerateSegments reads it back after each Select to number segments.
            Singleton<ProcedureSegmentCreator>.GetInstance().SetGeneratedIndex(Mathf.Max(0, this.startSequence - 1));

            if (looped)
            {
                MonoSingleton<SoundManager>.GetInstance().ChangeToDLC();
            }
        }
        else
        {
            // An inactive manager only silences the music.
            MonoSingleton<SoundManager>.GetInstance().SetMusticMute(true);
        }
    }

    /// <summary>
    /// The game state is saved on every pause; the pause menu is raised only when no loading,
    /// complete, shop, game-over, leaderboard or win panel is showing, the game is not already
    /// paused and the player is alive.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (!Panel<LoadingPanel>.GetInstance().gameObject.activeInHierarchy && !Singleton<GameFrameWork>.GetInstance().IsPaused()
                && Panel<CompletePanel>.GetInstance() != null && Panel<ShopPanel>.GetInstance() != null && Panel<GameOverPanel>.GetInstance() != null &&
                !Panel<CompletePanel>.GetInstance().gameObject.activeInHierarchy &&
                !Panel<ShopPanel>.GetInstance().gameObject.activeInHierarchy &&
                !Panel<GameOverPanel>.GetInstance().gameObject.activeInHierarchy &&
                !Panel<LeaderBoardPanel>.GetInstance().gameObject.activeInHierarchy &&
                !Panel<WinPanel>.GetInstance().gameObject.activeInHierarchy &&
                MonoSingleton<Player>.GetInstance() != null &&
                !MonoSingleton<Player>.GetInstance().isDead)
            {

                Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.PauseGame);
            }
            Save();
        }
    }

    void OnApplicationQuit()
    {
        // Logs the quit with play time (non-looped only), records a checkpoint the player is
        // standing in, then saves.
        if (GetCurrentSegment() != null)
        {
            if (!looped)
                Singleton<LoginManager>.GetInstance().RecordEvent("quit_game", "Type", "quitGame", "PlayTime", (int)playTimeDuration.duration, "Part", GetCurrentSegment().seq);
        }
        RecordIfNeed();
        Save();
    }

    /// <summary>
    /// Adds the play time since the last call to GameStatus and resets the counter so no second is
    /// counted twice; Save and OnDestroy both call it.
    /// </summary>
    private void SaveTime()
    {
        if (!this.autoSave)
        {
            return;
        }
        float delta = this.playTimeDuration.duration;
        Singleton<GameStatus>.GetInstance().playTime = Singleton<GameStatus>.GetInstance().playTime + delta;
        this.playTimeDuration.Reset();
    }

    public float GetPlayTime()
    {
        return this.playTimeDuration.duration;
    }

    /// <summary>
    /// Non-looped runs write play time, achievements, scene type, visit index and the record;
    /// GameStatus.Save runs in both modes.
    /// </summary>
    public void Save()
    {
        if (!looped)
        {
            SaveTime();
            Singleton<AchievementManager>.GetInstance().Save();
            if (GetCurrentSegment() != null)
            {
                Singleton<GameStatus>.GetInstance().currentSceneType = (int)GetCurrentSegment().scene;
            }
            Singleton<GameStatus>.GetInstance().playerVisitIndex = ProcedureManager.visitIndex;
            SaveRecordInformation();
        }
        Singleton<GameStatus>.GetInstance().Save();
    }

    /// <summary>
    /// Copies the static record and the checkpoint timers into GameStatus fields;
    /// LoadRecordInformation reads the same fields back.
    /// </summary>
    public void SaveRecordInformation()
    {
        Singleton<GameStatus>.GetInstance().playerReachedPart = ProcedureManager.recordIndex;
        Singleton<GameStatus>.GetInstance().playerSavedFood = ProcedureManager.recordFood;
        Singleton<GameStatus>.GetInstance().playerSavedHp = ProcedureManager.recordHp;
        Singleton<GameStatus>.GetInstance().playerIsAlive = (ProcedureManager.visitInAlive ? 1 : 0);
        Singleton<GameStatus>.GetInstance().playerReachedSceneType = ProcedureManager.recordSceneType;
        Singleton<GameStatus>.GetInstance().estimateTime = this.timeEstimateFromCheckPointer;
        Singleton<GameStatus>.GetInstance().passedTime = this.timeDuringCheckPointer;
        Singleton<GameStatus>.GetInstance().passedDistance = this.distanceFromCheckPointer;
    }

    public void LoadRecordInformation()
    {
        // A saved part below defaultSequence or food below the default score is raised to those
        // floors; HP and scene type are taken as stored.
        ProcedureManager.recordIndex = Mathf.Max(Singleton<GameStatus>.GetInstance().playerReachedPart, defaultSequence);
        ProcedureManager.recordFood = Mathf.Max(Singleton<GameStatus>.GetInstance().playerSavedFood, Singleton<ScoreManager>.GetInstance().defaultScore);
        ProcedureManager.recordHp = Singleton<GameStatus>.GetInstance().playerSavedHp;
        ProcedureManager.recordSceneType = Singleton<GameStatus>.GetInstance().playerReachedSceneType;
        this.timeEstimateFromCheckPointer = Singleton<GameStatus>.GetInstance().estimateTime;
        this.timeDuringCheckPointer = Singleton<GameStatus>.GetInstance().passedTime;
        this.distanceFromCheckPointer = Singleton<GameStatus>.GetInstance().passedDistance;
    }

    /// <summary>
    /// With saving off the visit starts at 0 and alive; otherwise visit index, alive flag and
    /// record come from GameStatus.
    /// </summary>
    public void Load()
    {
        if (!this.autoSave)
        {
            ProcedureManager.visitIndex = 0;
            ProcedureManager.visitInAlive = true;
            return;
        }
        ProcedureManager.visitIndex = Singleton<GameStatus>.GetInstance().playerVisitIndex;
        ProcedureManager.visitInAlive = (Singleton<GameStatus>.GetInstance().playerIsAlive == 1);
        LoadRecordInformation();        
    }

    public static void Clear()
    {
        Singleton<GameStatus>.GetInstance().ClearGPP();
    }

    /// <summary>
    /// Calls Reload after a two-second wait when run as a coroutine.
    /// </summary>
    IEnumerator _Reload()
    {
        yield return new WaitForSeconds(2);

        Reload();
    }

    /// <summary>
    /// Rolls progress back to the checkpoint (or to 0 in looped mode) and reloads the scene; the
    /// new Start sees visitInAlive false and resumes at recordIndex.
    /// </summary>
    public void Reload()
    {
        ProcedureManager.visitInAlive = false;

        if (looped)
        {
            ProcedureManager.visitIndex = 0;
        }
        else
        {
            ProcedureManager.visitIndex = recordIndex;
            Singleton<GameStatus>.GetInstance().playerVisitIndex = ProcedureManager.visitIndex;
        }
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

	/// <summary>
	/// Same rollback as Reload, without reloading the scene.
	/// </summary>
	public void ToCamp()
	{
		ProcedureManager.visitInAlive = false;

		if (looped)
		{
			ProcedureManager.visitIndex = 0;
		}
		else
		{
			ProcedureManager.visitIndex = recordIndex;
			Singleton<GameStatus>.GetInstance().playerVisitIndex = ProcedureManager.visitIndex;
		}
	}

    /// <summary>
    /// A counter of int.MaxValue seconds stops Update's segment checks for practical purposes; the
    /// MiniGameManager on this object is exited and disabled.
    /// </summary>
    public void ExitDLC()
    {
        checkRate = new Counter(int.MaxValue);
        if (GetComponent<MiniGameManager>())
        {
            GetComponent<MiniGameManager>().Exit();
            GetComponent<MiniGameManager>().enabled = false;
        }
    }

    /// <summary>
    /// Rolls the visit back to the last checkpoint, counts the death and restores the checkpoint's
    /// scene type; the next load starts at recordIndex.
    /// </summary>
    private void OnPlayerDied(GameEvent evt)
    {
        if (!this.autoSave)
        {
            return;
        }
        ProcedureManager.visitInAlive = false;
        ProcedureManager.visitIndex = ProcedureManager.recordIndex;
        Singleton<GameStatus>.GetInstance().playerVisitIndex = ProcedureManager.visitIndex;
        Singleton<GameStatus>.GetInstance().playerDeadTimes = Singleton<GameStatus>.GetInstance().playerDeadTimes + 1;
        Singleton<GameStatus>.GetInstance().currentSceneType = ProcedureManager.recordSceneType;

        // An attack-tutorial switch is undone only while in a tutorial; the tutorial is then ended
        // whenever a TutorialManager exists.
        if (MonoSingleton<TutorialManager>.GetInstance() != null &&
            MonoSingleton<TutorialManager>.GetInstance().inTutorial)
        {
            MonoSingleton<TutorialManager>.GetInstance().UnSwitchAttackTutorial();
        }

        if (MonoSingleton<TutorialManager>.GetInstance() != null)
        {
            MonoSingleton<TutorialManager>.GetInstance().EndTutorial();
        }

        MonoSingleton<Player>.GetInstance().Save();
    }

    public void SetLeftLinkPosition(Vector3 pos)
    {
        this.leftLinkPos = pos;
    }

    public Vector3 GetLeftLinkPosition()
    {
        return this.leftLinkPos;
    }

    public void SetRightLinkPosition(Vector3 pos)
    {
        this.rightLinkPos = pos;
    }

    public Vector3 GetRightLinkPosition()
    {
        return this.rightLinkPos;
    }

    /// <summary>
    /// Jumps delta segments ahead by reloading the scene at the new visit index; refused when
    /// saving is off, when not activated or when the target reaches the creator's total. A dead
    /// player is first set to 1 HP before being saved.
    /// </summary>
    public void ForwardSequence(int delta)
    {
        if (!this.autoSave)
        {
            return;
        }
        if (this.activated && visitIndex + delta < Singleton<ProcedureSegmentCreator>.GetInstance().total)
        {
            if (MonoSingleton<Player>.GetInstance().realHitPoint <= 0)
            {
                MonoSingleton<Player>.GetInstance().realHitPoint = 1;
            }
            MonoSingleton<Player>.GetInstance().Save();

            // Marking the visit alive makes Start keep the new visitIndex as startSequence instead
            // of falling back to the record.
            ProcedureManager.visitInAlive = true;
            ProcedureManager.visitIndex = visitIndex + delta;
            Singleton<GameStatus>.GetInstance().playerVisitIndex = ProcedureManager.visitIndex;
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);     
        }
    }

    /// <summary>
    /// Mirror of ForwardSequence moving back delta segments, refused when the target would fall
    /// below 0.
    /// </summary>
    public void BackwardSequence(int delta)
    {
        if (!this.autoSave)
        {
            return;
        }
        if (this.activated && visitIndex - delta >= 0)
        {
            if (MonoSingleton<Player>.GetInstance().realHitPoint <= 0)
            {
                MonoSingleton<Player>.GetInstance().realHitPoint = 1;
            }
            MonoSingleton<Player>.GetInstance().Save();

            ProcedureManager.visitInAlive = true;
            ProcedureManager.visitIndex = visitIndex - delta;
            Singleton<GameStatus>.GetInstance().playerVisitIndex = ProcedureManager.visitIndex;
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);     
        }
    }

    /// <summary>
    /// Timers tick every frame; segment tracking and generation run only when the check counter
    /// expires.
    /// </summary>
    void Update()
    {
        if (this.activated)
        {
            time = time + Time.deltaTime;
            this.playTimeDuration.Tick(Time.deltaTime);
            timeDuringCheckPointer = timeDuringCheckPointer + Time.deltaTime;
            this.checkRate.Tick(Time.deltaTime);
            if (this.checkRate.IsExpired())
            {
				// During a looped skate transition the check is skipped without resetting the
				// counter, so it is retried next frame.
				if (looped && MonoSingleton<MiniGameManager>.GetInstance().IsInSkateTrans())
				{
					return;
				}
                this.checkRate.Reset();
                UpdateSegments();
                // A new generation pass starts only after the previous coroutine has finished.
                if (finishedGen)
                {
                    this.StartCoroutine(_GenerateSegments());
                }
            }
        }
    }

	/// <summary>
	/// Mirrors the listener registration in Start and banks the remaining play time.
	/// </summary>
	void  OnDestroy()
	{
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.PlayerDied, this.OnPlayerDied);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.LoadingComplete, this.OnGameLoaded);
        Singleton<GameEventSystem>.GetInstance().RemoveEventListener(SystemEventType.LoadingCompleteInCamp, this.OnGameLoaded);
        SaveTime();
	}

    void OnGameLoaded(GameEvent evt)
    {
        // Once loading completes the visit counts as alive, so a later scene reload without a
        // death keeps the visit index.
        ProcedureManager.visitInAlive = true;
    }

    /// <summary>
    /// Loads prefabs one at a time until the window around visualSegmentIndex is full, yielding on
    /// each Resources.LoadAsync.
    /// </summary>
    IEnumerator _GenerateSegments()
    {
        int cnt = segments.Count;
        finishedGen = false;
        int distance = 0;
        if (looped)
            distance = (int)MonoSingleton<MiniGameManager>.GetInstance().distance;
        // With margin 1 the list grows to visualSegmentIndex + 1 + margin entries and never past 2
        // * margin + 1: from an empty list at index 0 it makes 2 segments; at index 1 it makes up
        // to 3.
        while (cnt <= visualSegmentIndex + maginSize && visualSegmentIndex >= 0 &&
                cnt < maginSize * 2 + 1)
        {
            string part = null;
            if (looped)
            {
                // Looped runs choose by the distance already covered plus the length of segments
                // made in this pass.
                part = Singleton<ProcedureSegmentCreator>.GetInstance().SelectByDistance(distance);
            }
            else
            {
                part = Singleton<ProcedureSegmentCreator>.GetInstance().Select();
            }
            if (part == null)
            {
                // Selection returning null ends the pass early.
                yield break;
            }
            // Counted before loading, so a failed load still uses up a slot in this pass.
            ++cnt;

            // Seq for the new segment: the creator's generated index after Select, minus one.
            int id = Singleton<ProcedureSegmentCreator>.GetInstance().GetGeneratedIndex() - 1;
            ResourceRequest request = Resources.LoadAsync(this.dataPath + part);
            yield return request;

            GameObject segment = request.asset as GameObject;
            // A missing prefab is logged and skipped; the loop goes on to the next selection.
            if (request.asset == null)
            {
                Debug.LogError("Error On Create " + this.dataPath + part);
                continue;
            }
            GameObject instance = Instantiate(segment);
            if (instance)
            {
                if (instance.GetComponent<ProcedureSegment>())
                {
                    instance.transform.parent = null;
                    instance.transform.localScale = Vector3.one;

                    ProcedureSegment ps = instance.GetComponent<ProcedureSegment>();
                    ps.seq = id;
                    ps.displayName = Singleton<ProcedureSegmentCreator>.GetInstance().GetDisplayNameOn(id);
                    // Each segment starts where the previous tail ends, or at originalPosition
                    // when the list is empty.
                    if (segments.Count > 0)
                        ps.SetPosition(segments[segments.Count - 1].exit.transform.position);
                    else
                        ps.SetPosition(originalPosition);
                    
                    // Looped paths are stacked in MiniGameManager in the same order;
                    // UpdateSegments removes them from the bottom.
                    if (ps.path != null && looped)
                        MonoSingleton<MiniGameManager>.GetInstance().AddPathAtTop(ps.path);

                    // The segment is in the list before OnSegmentCreated, so EnterSegment finds
                    // it there when the player spawns in it.
                    segments.Add(ps);
                    OnSegmentCreated(ps);

                    generatedIndex++;

                    if (ps.exit && ps.enter)
                    {
                        Vector3 deltaDistance = ps.exit.transform.position - ps.enter.transform.position;
                        deltaDistance.z = 0;
                        // Only the x and y spread of the segment is added to the distance.
                        distance += (int)deltaDistance.magnitude;
                    }
                }
                else
                {
                    // A prefab without ProcedureSegment stops the coroutine with an exception.
                    throw new System.Exception("Can't find Component(ProcedureSegment) in " + request.ToString());
                }
            }
        }
        
        finishedGen = true;
    }

    /// <summary>
    /// Opens passed checkpoints, and spawns the player when the new segment is the start segment or
    /// the recorded checkpoint.
    /// </summary>
    private void OnSegmentCreated(ProcedureSegment ps)
    {
        // Checkpoints at or before the recorded seq are opened at once, with the store opening
        // instantly.
        if (ps.seq <= ProcedureManager.recordIndex && ps.checkPointerLoader != null)
        {
            ps.ActivateCheckPointer();
            Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.StoreOpenInstant);
        }

        if (ProcedureManager.visitInAlive)
        {
            if (this.startSequence == ps.seq)
            {
				// Spawns at the checkpoint when the start segment is the recorded camp, otherwise
				// at the segment's entrance.
				if (ProcedureManager.recordIndex == ps.seq && ps.checkPointerLoader != null)
				{
					MonoSingleton<Player>.GetInstance().SpawnAt((Vector2)ps.GetCheckPointerPosition());
					Singleton<GameEventSystem>.GetInstance().DispatchEvent(new GameEvent(SystemEventType.LoadingCompleteInCamp));
				}
				else
				{
                	MonoSingleton<Player>.GetInstance().SpawnAt((Vector2)ps.enter.transform.position);
				}

                // Marks the earlier segments as passed, so the next UpdateSegments finds the
                // player here.
                EnterSegment(ps);
                SetCameraProperty(ps);
                
                // Boss segments switch to boss music; others pick the DLC or in-game track by
                // mode.
                if (Singleton<ProcedureSegmentCreator>.GetInstance().HasBoss(ps.seq))
                {
                    MonoSingleton<SoundManager>.GetInstance().ChangeToBoss();
                }
                else
                {
                    if (looped)
                    {
                        MonoSingleton<SoundManager>.GetInstance().ChangeToDLC();
                    }
                    else
                    {
                        MonoSingleton<SoundManager>.GetInstance().ChangeToInGame();
                    }
                }

                Singleton<GameEventSystem>.GetInstance().DispatchEvent(new GameEvent(SystemEventType.LoadingComplete));
            }
        }
        else
        {
            // After a death, only the recorded checkpoint segment spawns the player; returning
            // here skips the default-sequence spawn below.
            if (ProcedureManager.recordIndex >= this.defaultSequence && ProcedureManager.recordIndex == ps.seq && ps.checkPointerLoader != null) 
            {
                MonoSingleton<Player>.GetInstance().SpawnAt((Vector2)ps.GetCheckPointerPosition());
                EnterSegment(ps);
                SetCameraProperty(ps);
                Singleton<GameEventSystem>.GetInstance().DispatchEvent(new GameEvent(SystemEventType.LoadingCompleteInCamp));
                return;
            }
        }

        // A run from defaultSequence spawns the player where it already stands; resetting
        // startSequence to -1 keeps later segments from matching it.
        if (this.startSequence == this.defaultSequence)
        {
            MonoSingleton<Player>.GetInstance().SpawnAt((Vector2)MonoSingleton<Player>.GetInstance().transform.position);
            Singleton<GameEventSystem>.GetInstance().DispatchEvent(new GameEvent(SystemEventType.LoadingComplete));
            startSequence = -1;
        }
    }

    /// <summary>
    /// Sets visualSegmentIndex to 1 and marks every segment before ps as entered and left and ps as
    /// entered, so UpdateSegments treats ps as current; visitIndex jumps to its seq.
    /// </summary>
    private void EnterSegment(ProcedureSegment ps)
    {
        this.visualSegmentIndex = 1;
        int count = this.segments.Count;
        ProcedureSegment segment = null;
        for (int i = 0; i < count; i++)
        {
            segment = this.segments[i];
            if (ps == segment)
            {
                segment.enter.triggered = true;
                ProcedureManager.visitIndex = segment.seq;
                break;
            }
            segment.enter.triggered = true;
            segment.exit.triggered = true;
        }
    }

    /// <summary>
    /// True only while a single segment has been made and the visit has not moved past seq 0.
    /// </summary>
    public bool IsFirstSegment()
    {
        return this.generatedIndex == 1 && ProcedureManager.visitIndex <= 0;
    }

    private void SetCameraProperty(ProcedureSegment seg)
    {
		// Camera size changes are skipped while skating in looped mode; the offset always follows
		// the segment.
		if (!looped || !MonoSingleton<MiniGameManager>.GetInstance().IsInSkate())
		{
	        MonoSingleton<CameraManager>.GetInstance().SetTargetSize(seg.cameraSize);
	        MonoSingleton<CameraManager>.GetInstance().SetMaxSpeedSize(seg.maxCameraSize);
		}
        MonoSingleton<CameraManager>.GetInstance().SetTargetOffset(seg.cameraOffset);
    }

    /// <summary>
    /// Finds the first segment entered but not left, reacts if it is new progress, trims the list
    /// and moves the closing object.
    /// </summary>
    public void UpdateSegments()
    {
        int count = this.segments.Count;
        ProcedureSegment segment = null;
        ProcedureSegment prevSeg = null;
        for (int i = 0; i < count; i++)
        {
            segment = this.segments[i];
            if (segment.HasEntered() && !segment.HasLeaved())
            {
                this.visualSegmentIndex = i;

                // Progress counts only when the segment's seq passes visitIndex and the player is
                // alive.
                if (segment.seq > ProcedureManager.visitIndex && !MonoSingleton<Player>.GetInstance().isDead)
                {
                    CameraControl.activatedCtrl = null;
                    SetCameraProperty(segment);

                    if (segment.seq > ProcedureManager.visitIndex && this.autoSave)
                    {
                        MonoSingleton<Player>.GetInstance().Save();
                    }
                    ProcedureManager.visitIndex = segment.seq;
                    prevSeg = (i - 1 >= 0) ? this.segments[i - 1] : null;

                    // Leaving a checkpoint segment restarts the checkpoint timers and distance and
                    // syncs recordFood to the live score.
                    if (prevSeg && prevSeg.checkPointerLoader != null)
                    {
                        this.timeDuringCheckPointer = 0;
                        this.timeEstimateFromCheckPointer = 0;
                        this.distanceFromCheckPointer = 0;
                        if (ProcedureManager.recordFood != Singleton<ScoreManager>.GetInstance().score)
                        {
                            ProcedureManager.recordFood = Singleton<ScoreManager>.GetInstance().score;
                        }
                    }

                    if (!looped)
                    {
                        // Adds the new segment's estimate and the finished non-checkpoint
                        // segment's enter-to-exit length toward the next checkpoint.
                        this.timeEstimateFromCheckPointer += segment.estimateTime;
                        if (prevSeg && prevSeg.checkPointerLoader == null)
                        {
                            Vector2 delta = prevSeg.exit.transform.position - prevSeg.enter.transform.position;
                            distanceFromCheckPointer += delta.magnitude;
                            Singleton<LoginManager>.GetInstance().RecordEvent("complete_part", "Type", "cost", "Time", (int)time, "Part", prevSeg.seq);
                        }
                    }
                    else
                    {
                        if (prevSeg)
                        {
                            Singleton<LoginManager>.GetInstance().RecordEvent("complete_dlc_part", "Type", "cost", "Part", prevSeg.name);
                        }
                    }

                    if (MonoSingleton<BackgroundPicker>.GetInstance() && segments.Count > 0)
                    {
                        // Background follows the scene of the oldest live segment.
                        MonoSingleton<BackgroundPicker>.GetInstance().Change((int)segments[0].scene);
                    }

                    if (Singleton<ProcedureSegmentCreator>.GetInstance().HasBoss(segment.seq))
                    {
                        MonoSingleton<SoundManager>.GetInstance().ChangeToBoss();
                    }
                    // The per-segment timer restarts for the segment just entered.
                    time = 0;
                }
                break;
            }
        }

        // Destroys visualSegmentIndex - margin segments from the front: at index 3 with margin 1,
        // two are removed.
        for (int i = visualSegmentIndex - maginSize; i > 0 && segments.Count > 0; i--)
        {
            GameObject oldest = segments[0].gameObject;
            segments.RemoveAt(0);

            ProcedureSegment ps = oldest.GetComponent<ProcedureSegment>();
            // Looped paths leave MiniGameManager in the same order they were added.
            if (ps && looped && ps.path != null)
            {
                MonoSingleton<MiniGameManager>.GetInstance().RemovePathAtBottom(ps.path);
            }

            Destroy(oldest);
        }

        if (closingObj)
        {
            // The closing object is used only when the visit is past seq 0 and a segment exists;
            // otherwise it is hidden.
            if (ProcedureManager.visitIndex != 0 && GetFirstSegment() != null)
            {
                // Shown while its position is above a point 0.3 of the viewport height below the
                // bottom of the main camera's view; the background then follows the first
                // segment's scene.
                if (MonoSingleton<CameraManager>.GetInstance().mainCamera.WorldToViewportPoint(closingObj.transform.position).y > -0.3f)
                {
                    if (!closingObj.activeInHierarchy)
                    {
                        closingObj.gameObject.SetActive(true);
                    }
                    if (MonoSingleton<BackgroundPicker>.GetInstance())
                    {
                        MonoSingleton<BackgroundPicker>.GetInstance().Change((int)GetFirstSegment().scene);
                    }
                }
                else
                {
                    if (closingObj.activeInHierarchy)
                    {
                        closingObj.gameObject.SetActive(false);
                    }
                }

                Vector3 position = GetFirstSegment().enter.transform.position;

                // Moved to the first segment's entrance, then shifted so its child gate lines up
                // with that entrance.
                closingObj.transform.position = new Vector3(position.x, position.y, closingObj.transform.position.z);
                SegmentGate gate = closingObj.GetComponentInChildren<SegmentGate>(false);
                if (gate != null)
                {
                    Vector3 delta = GetFirstSegment().enter.transform.position - gate.transform.position;
                    closingObj.transform.position = closingObj.transform.position + new Vector3(delta.x, delta.y, 0);
                    // The gate colour is flipped to differ from the entrance's, with the Ferr2D
                    // path moved half a grid left or right at random; once they differ this branch
                    // no longer runs.
                    if (gate.isBlack == GetFirstSegment().enter.isBlack)
                    {
                        gate.isBlack = !gate.isBlack;
                        if (closingObj.GetComponent<Ferr2D_Path>())
                        {
                            Vector2 dir = (Random.Range(0f, 1f) < 0.5f) ? Vector2.left : Vector2.right;
                            closingObj.GetComponent<Ferr2D_Path>().MoveHalfGrid(dir);
                        }
                    }
                }
            }
            else
            {
                if (closingObj.activeInHierarchy)
                {
                    closingObj.gameObject.SetActive(false);
                }
            }
        }
    }
}
