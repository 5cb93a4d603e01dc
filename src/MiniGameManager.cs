/*
 * Runs a distance-scoring mini game in which the player can ride a skate along a chain of
 * way-point paths while a chasing boss moves through stages. Update runs only on a looped
 * procedure. Each frame it adds distance from the locked header's forward movement, derives skate
 * charges from ScoreManager's score, samples speed, advances the stage timers, places the boss and
 * the stage-one marker from the stage, and drives the skate fly-in. FlyAt starts a ride:
 * GenerateCarProcess picks a node ahead of the tap and an off-screen start behind it, SkateIn
 * animates the skate there, SkateOut mounts the player, and OnCompletePath chains paths until the
 * ride timer has run out. Searches treat list order as track order, so paths must be registered in
 * sequence through AddPathAtTop.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;

public class MiniGameManager : MonoSingleton<MiniGameManager>
{
	/// <summary>
	/// Registered paths in the order they were added; index+1 is taken as the following path and
	/// index-1 as the one before.
	/// </summary>
	private List<CPC_WayPoint> paths = new List<CPC_WayPoint>();

	/// <summary>
	/// Skate charges from 0 to 3, recomputed every frame by UpdateSkateCnt from the score.
	/// </summary>
	public int skateCount;
	/// <summary>
	/// Ride length in seconds; skateMaxTime replaces it when three charges are spent at once.
	/// </summary>
	public float  skateTime = 10;
	private bool inBonus;
	public float skateMaxTime = 20;
	/// <summary>
	/// Food per charge; thresholds are cumulative, so with 30/40/50 charges unlock at scores 30, 70
	/// and 120.
	/// </summary>
	public int skateFoodGrade1 = 30;
	public int skateFoodGrade2 = 40;
	public int skateFoodGrade3 = 50;
	public float skateInitSpeed = 8;
	/// <summary>
	/// Seconds between speed samples and the distance gain per sample that counts as high speed:
	/// with 1 and 2, gaining 2 units within one second sets inHighSpeed.
	/// </summary>
	public float speedCheckRate = 1;
	public float highSpeedDistanceThreshold = 2;
	/// <summary>
	/// Stage timers: enter times tick while the player is slow and raise the stage, leave times
	/// tick while fast or skating and lower it.
	/// </summary>
	public float stage1EnterTime = 5;
	public float stage1LeaveTime = 5;
	public float stage2EnterTime = 5;
	public float stage2LeaveTime = 5;
	public float stage3EnterTime = 5;
	public float stage3LeaveTime = 5;
	/// <summary>
	/// Boss distance span per stage; their sum (700 with the defaults) is the distance shown at
	/// stage 0, and bonusDistance is added on top during a bonus.
	/// </summary>
	public float stage1Distance = 400;
	public float stage2Distance = 300;
	public float bonusDistance = 200;
	public float bonusExistTime = 2;
	public int defaultStage = 2;
	public float cameraSize = 17;
	/// <summary>
	/// Replaced in Start by the boss prefab's own chase speed; ChangeBossSpeedLow compares against
	/// it so the speed is halved only once.
	/// </summary>
	private float originalChaseSpeed = 3;

	[HideInInspector]
	public float distance;
	[HideInInspector]
	public float bossDistance;
	StringBuilder builder = new StringBuilder();
	/// <summary>
	/// Set once the cave or the best-score line has been placed; while both are set,
	/// UpdateEstDistance stops sampling new paths.
	/// </summary>
	bool caveDisplayed;
	bool bestScoreDisplayed;

	public override void Init ()
	{
		base.Init ();
		
		// Counters are built from inspector values here, so later edits to those values do not
		// reach them; skateTimeDuration is rebuilt for each ride in GenerateCarProcess.
		skateTimeDuration = new Counter( skateTime );
		speedCheckDuration = new Counter( speedCheckRate );

		currentStage = defaultStage;

		// enterTimes[k] governs the climb from stage k to k+1 and exitTimes[k] the drop from stage
		// k+1 to k, which bounds the stage to 0..3.
		enterTimes = new List<Counter>();
		enterTimes.Add( new Counter(stage1EnterTime) );
		enterTimes.Add( new Counter(stage2EnterTime) );
		enterTimes.Add( new Counter(stage3EnterTime) );

		exitTimes = new List<Counter>();
		exitTimes.Add( new Counter(stage1LeaveTime) );
		exitTimes.Add( new Counter(stage2LeaveTime) );
		exitTimes.Add( new Counter(stage3LeaveTime) );

		stageDistances = new List<float>();
		stageDistances.Add( stage1Distance );
		stageDistances.Add( stage2Distance );

		bonusExistCounter = new Counter( bonusExistTime );
		bonusExistCounter.Clamp();
	}

	Counter skateTimeDuration;
	Counter speedCheckDuration;

	List<Counter> enterTimes;
	List<Counter> exitTimes;
	Counter bonusExistCounter;

	List<float> stageDistances;

	int currentStage;

	public float GetBestPercent()
	{
		// Fraction of the stored best reached so far, clamped to 0..1; with best 500 and distance
		// 200 it gives 0.4, and with no best yet it gives 1.
		if( GameStatus.GetInstance().dlcBestScore > 0 )
			return Mathf.Max(0, Mathf.Min(distance / GameStatus.GetInstance().dlcBestScore, 1) );
		return 1;
	}


	public int GetStage()
	{
		return currentStage;
	}

	bool inHighSpeed;

	public bool IsHighSpeed()
	{
		return inHighSpeed;
	}

	bool inSkate;

	public bool IsInSkate()
	{
		return inSkate;
	}

	void OnMiniGameOver(GameEvent evt )
	{
		// Only a strictly higher distance replaces the best; both stored scores are truncated to
		// int.
		if( distance > GameStatus.GetInstance().dlcBestScore )
		{
			GameStatus.GetInstance().dlcBestScore = (int)distance;
			GameEventSystem.GetInstance().DispatchEvent( SystemEventType.DLC_NewRecord );
		}

		if( inTutorial )
		{
			TutorialManager.GetInstance().UnSwitchSwipeTutorial();
			Panel<TutorialPanel>.GetInstance().Hide();
		}

		GameStatus.GetInstance().dlcLastScore = (int)distance;
		GameStatus.GetInstance().Save();
		GameEventSystem.GetInstance().DispatchEvent( SystemEventType.DLC_ShowGameOver );
	}

	void OnDestroy()
	{
		GameEventSystem.GetInstance().RemoveEventListener(SystemEventType.DLC_GameOver, OnMiniGameOver);
		GameEventSystem.GetInstance().RemoveEventListener( SystemEventType.PlayerHit, Interupt );
		if( paths != null )
		{
			paths.Clear();
			paths = null;
		}
		if( exitTimes != null )
		{
			exitTimes.Clear();
			exitTimes = null;
		}
		if( enterTimes != null )
		{
			enterTimes.Clear();
			enterTimes = null;
		}
	}

	/// <summary>
	/// Holds inBonus until bonusExistCounter, reset by DoHightSpeed at stage 0, expires; while it
	/// holds, UpdateBoss adds bonusDistance.
	/// </summary>
	void UpdateBonus()
	{
		if( inBonus )
		{
			if( !bonusExistCounter.IsExpired() )
			{
				bonusExistCounter.Tick( Time.deltaTime );
			}
			else
			{
				inBonus = false;
			}
		}
	}

	/// <summary>
	/// Moves currentStage one step each time a timer expires: fast or skating runs the current
	/// stage's leave timer and lowers the stage, otherwise the enter timer runs and raises it; each
	/// branch resets the opposite direction's timers.
	/// </summary>
	void UpdateStage()
	{
		if( inHighSpeed || inSkate )
		{
			for( int i = 0; i < enterTimes.Count; i++ )
			{
				enterTimes[i].Reset();
			}

			// Stage 0 has no leave timer, so dropping ends there.
			if( currentStage -1 >= 0)
			{
				exitTimes[currentStage-1].Tick( Time.deltaTime );

				if( currentStage < exitTimes.Count )
				{
					// Sets the climb timer's duration to the unused share of the leave timer, so a
					// switch of direction resumes from matching progress: length 5 and Percent 0.4
					// give 5 * 0.6 = 3.
					enterTimes[currentStage].duration = exitTimes[currentStage-1].length * ( 1 - exitTimes[currentStage-1].Percent() );
				}

				if( exitTimes[currentStage-1].IsExpired() )
				{
					// While the boss is active and not yet near the bottom of the view, the drop
					// waits and the boss is slowed; the timer stays expired, so the check repeats
					// every frame.
					if( miniGameBoss.gameObject.activeInHierarchy )
					{
						if( CameraManager.GetInstance().IsPositionNearlyUnderViewPort(miniGameBoss.transform.position))
						{
							exitTimes[currentStage-1].Reset();
							currentStage--;
						}
						else
						{
							ChangeBossSpeedLow();
						}
					}
					else
					{
						exitTimes[currentStage-1].Reset();
						currentStage--;
					}

				}

			}

		}
		else
		{
			for( int i = 0; i < exitTimes.Count; i++ )
			{
				exitTimes[i].Reset();
			}

			// Moving slowly at stage 0 jumps straight to stage 1 before climbing.
			if( currentStage == 0 )
			{
				currentStage = 1;
			}

			// Stage 3 has no enter timer, so it is the ceiling.
			if( currentStage < exitTimes.Count )
			{
				enterTimes[currentStage].Tick( Time.deltaTime );

				if( currentStage - 1 >= 0)
				{
					exitTimes[currentStage-1].duration = enterTimes[currentStage].length * ( 1 - enterTimes[currentStage].Percent() );
				}

				if( enterTimes[currentStage].IsExpired() )
				{
					enterTimes[currentStage].Reset();
					currentStage++;
				}
				
			}

		}

	}

	void ChangeBossSpeedLow()
	{
		// Halves the chase speed and idles the boss only while it still runs at its original
		// speed, so repeated calls do not keep halving.
		if( miniGameBoss.gameObject.GetComponent<ChaseEntity>().chasingSpeed == originalChaseSpeed )
		{
			miniGameBoss.gameObject.GetComponent<ChaseEntity>().chasingSpeed = originalChaseSpeed * 0.5f;
			miniGameBoss.gameObject.GetComponent<Bee>().Idle();
			Debug.Log("Change Boss to Low Speed");
		}
	}

	void UpdateBoss()
	{
		// With 400 and 300, stage 1 climbing at Percent 0.5 gives 700 - 200 = 500, and stage 2
		// gives 300 minus its share of 300; stage 0 and stage 3 keep 700, and a bonus gives 900.
		float rawBossDistance = (stage1Distance + stage2Distance);
		if( !inBonus )
		{
			if( currentStage == 1 )
			{
				rawBossDistance -= inHighSpeed ? ( 1 - exitTimes[currentStage-1].Percent() )* stage1Distance : enterTimes[currentStage].Percent()* stage1Distance;
			}
			if( currentStage == 2 )
			{
				rawBossDistance -= stage1Distance;
				rawBossDistance -= inHighSpeed ? ( 1 - exitTimes[currentStage-1].Percent() )* stage2Distance : enterTimes[currentStage].Percent() * stage2Distance;
			}
		}
		else
		{
			rawBossDistance += bonusDistance;
		}

		// Rounded to whole units, so the equality test below can match exactly.
		bossDistance = Mathf.RoundToInt(rawBossDistance);
		if( currentStage < 3 )
		{
			builder.Length = 0;
			// Beyond the full span (bonus) the indicator is pinned at 0.55 and the label shows a
			// fixed placeholder instead of a number.
			if( bossDistance > (stage1Distance + stage2Distance) )
			{
				if( miniGameStage_One.GetComponent<EnemyEntity>().indicator )
					miniGameStage_One.GetComponent<EnemyEntity>().indicator.SetRatio(0.55f);
				builder.Append( "???" );
			}
			else
			if( bossDistance == (stage1Distance + stage2Distance) )
			{
				// Ratio grows as the boss closes in: 0.75 at 700, 1.125 at 350, 1.5 at 0.
				float indicatorRatio =  0.75f + 0.75f *( 1- (bossDistance)/(stage1Distance + stage2Distance));
				if( miniGameStage_One.GetComponent<EnemyEntity>().indicator )
					miniGameStage_One.GetComponent<EnemyEntity>().indicator.SetRatio(indicatorRatio);
				builder.Append( "???" );
			}
			else
			{
				float indicatorRatio =  0.75f + 0.75f *( 1- (bossDistance)/(stage1Distance + stage2Distance));
				if( miniGameStage_One.GetComponent<EnemyEntity>().indicator )
					miniGameStage_One.GetComponent<EnemyEntity>().indicator.SetRatio(indicatorRatio);
				builder.Append( bossDistance.ToString() );
				builder.Append( "m" );
			}

			if( miniGameStage_One.GetComponent<EnemyEntity>().indicator )
				miniGameStage_One.GetComponent<EnemyEntity>().indicator.SetLabel(builder.ToString());
		}

		// At stage 0 the boss is hidden and only the stage-one marker is shown.
		if( currentStage == 0 )
		{
			miniGameBoss.gameObject.SetActive( false  );
			miniGameStage_One.gameObject.SetActive(true);

			miniGameStage_One.GetComponent<EnemyEntity>().indicator.SetIsDLCBoss(true, true);
		}
		else
		{
			int pathIndex = -1;
			int nodeIndex = -1;
			// Searches backward (forward false) for the node at or behind the header, then for the
			// nearest acceptable point before it, falling back to the end of the previous path.
			GetClostPathNode( MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().transform.position, ref pathIndex, ref nodeIndex , false );
		
			if( pathIndex >= 0 )
			{
				Vector3 miniGameStageOnePos = GetPrevOutscreenPosition( pathIndex, nodeIndex );
				if( miniGameStageOnePos == Vector3.zero && pathIndex - 1 >= 0 )
				{
					miniGameStageOnePos = GetPrevOutscreenPosition( pathIndex - 1  , paths[pathIndex - 1].points.Count - 1 );
				}
				
				// Vector3.zero means no point was found; both entities keep their state and
				// position this frame.
				if( miniGameStageOnePos == Vector3.zero )
					return;

				if( currentStage == 1 )
				{
					miniGameStage_One.gameObject.SetActive( true );
					miniGameStage_One.GetComponent<EnemyEntity>().indicator.SetIsDLCBoss(true, true);

					miniGameBoss.gameObject.SetActive( false );
				}

				if( currentStage == 2  )
				{
					miniGameStage_One.gameObject.SetActive( true );
					if( miniGameStage_One.GetComponent<EnemyEntity>().indicator )
					{
						// Stage 2 passes false as the second argument, unlike stages 0 and 1.
						miniGameStage_One.GetComponent<EnemyEntity>().indicator.SetIsDLCBoss(true, false);
						miniGameBoss.gameObject.SetActive( false  );
					}
				}

				if( currentStage == 3 )
				{
					miniGameStage_One.gameObject.SetActive( false );
					if( ! miniGameBoss.gameObject.activeInHierarchy)
					{
						// The boss is placed only on the frame it becomes active, at least 0.1 of
						// the path before the node when the path allows it, with its chase speed
						// restored before Rush.
						miniGameStageOnePos = GetPrevOutscreenPosition( pathIndex, nodeIndex , 0.1f );
						if( miniGameStageOnePos == Vector3.zero && pathIndex - 1 >= 0 )
						{
							miniGameStageOnePos = GetPrevOutscreenPosition( pathIndex - 1  , paths[pathIndex - 1].points.Count - 1, 0.1f );
						}
						miniGameBoss.gameObject.SetActive( true );
						miniGameBoss.transform.position = new Vector3( miniGameStageOnePos.x, miniGameStageOnePos.y, miniGameBoss.transform.position.z);

						miniGameBoss.gameObject.GetComponent<ChaseEntity>().chasingSpeed = originalChaseSpeed;

						miniGameBoss.gameObject.GetComponent<Bee>().Rush();


					}
				}

				// Closes 5% of the remaining gap per frame, so the marker trails smoothly, also
				// while hidden.
				miniGameStage_One.transform.position = Vector3.Lerp(miniGameStage_One.transform.position, miniGameStageOnePos, 0.05f );
			}
		}
	}

	Transform miniGameBoss;
	Transform miniGameStage_One;

	void Start()
	{
		// Mini-game objects and listeners exist only on a looped procedure, matching Update's
		// guard; both entities start inactive, 100 units below the origin.
		if( ProcedureManager.GetInstance().looped )
		{
			Object.Instantiate(Resources.Load("Prefabs/UI/DLC")as GameObject) ;

			GameEventSystem.GetInstance().DispatchEvent( SystemEventType.ShowMini );

			GameEventSystem.GetInstance().AddEventListener(SystemEventType.DLC_GameOver, OnMiniGameOver);
			GameEventSystem.GetInstance().AddEventListener( SystemEventType.PlayerHit, Interupt );

			var boss = Object.Instantiate(Resources.Load("Prefabs/Entity/MiniGame/MiniGame_Boss") as GameObject);
			miniGameBoss = boss.transform;
			miniGameBoss.transform.parent = this.transform;
			miniGameBoss.gameObject.SetActive(false);
			miniGameBoss.transform.position = new Vector3( 0, 0, miniGameBoss.transform.position.z) - Vector3.up * 100;


			var stageOne = Object.Instantiate(Resources.Load("Prefabs/Entity/MiniGame/MiniGame_StageOne") as GameObject);
			miniGameStage_One = stageOne.transform;
			miniGameStage_One.transform.parent = this.transform;
			miniGameStage_One.gameObject.SetActive(false);
			miniGameStage_One.transform.position = Vector3.zero - Vector3.up * 100;

			originalChaseSpeed = miniGameBoss.GetComponent<ChaseEntity>().chasingSpeed;

		}

		// Runs in every case to take the header's starting coordinate as the scoring baseline.
		Record();
	}

	/// <summary>
	/// Ride endpoints from GenerateCarProcess: the node where the ride begins and the off-screen
	/// path and percent the skate flies in from.
	/// </summary>
	int targetPathIndex = -1;
	int targetNodeIndex = -1;
	int fromPathIndex = -1;
	float fromNodePercent;
	float targetNodePercent;
	/// <summary>
	/// Samples ten points at percents 0.0 to 0.9 and reports, for the one nearest pos, its percent,
	/// the step from the previous sample to it and the offset from it to pos.
	/// </summary>
	public void GetClosetPathPercent( int p , Vector2 pos,ref float resultPercent, ref Vector2 resultDirection, ref Vector2 resultNormal )
	{
		Vector3 p0 = Vector3.zero;
		Vector3 p1 = Vector3.zero;
		CPC_WayPoint path = paths[p];
		float percent = 0;
		float minD = float.MaxValue;
		for( int i = 0; i < 10; i ++ )
		{

			percent = i * .1f;
			p1 = p0;
			p0 = path.transform.TransformPoint(path.GetPosition(percent));
			// The first sample has no predecessor, so its direction is zero.
			if( percent == 0 )
				p1 = p0;
			float distance = Vector2.Distance( p0 , pos );
			if( distance < minD )
			{
				minD = distance;
				resultPercent = percent;
				resultDirection = p0 - p1;
				resultNormal = pos - new Vector2( p0.x, p0.y );
			}
		}
		
	}

	/// <summary>
	/// Walks backward from node from of path p in 0.1 steps and across earlier paths until a point
	/// passes CameraManager's IsPositionUnderViewPort; if none does, the ref results keep their
	/// previous values.
	/// </summary>
	public void GetPrevOutscreenPathAndPercent( int p , int from, ref int resultPath , ref float resultPercent )
	{
		CPC_WayPoint path = null;
		Vector3 p0 = Vector3.zero;
		bool finded = false;
		while( p >= 0 && p < paths.Count )
		{
			path = paths[p];
			
			// Node index to percent: node 3 of 7 points gives 0.5, so 0.4 is tested first.
			float percent = (float)from / ((float)path.points.Count - 1.0f) ;
			while( percent >= 0 )
			{
				percent -= .1f;
				p0 = path.transform.TransformPoint(path.GetPosition(percent) );
				if( CameraManager.GetInstance().IsPositionUnderViewPort(p0))
				{
					resultPath = p;
					resultPercent = percent;
					finded = true;
					break;
				}
			}
			
			if( finded)
			{
				break;
			}
			p -= 1;
			if( p >= 0 && p < paths.Count )
			{
				// An earlier path is searched from its last node.
				from = paths[p].points.Count -1;
			}
		}
	}

	/// <summary>
	/// Returns the node's position, or the nearest earlier point on the same path that passes
	/// IsPositionUnderViewPort, or Vector3.zero when none does or p is out of range.
	/// </summary>
	public Vector3 GetPrevOutscreenPosition( int p ,int from, float proceed = 0)
	{
		Vector3 p0 = Vector3.zero;
		if( p < paths.Count && p >= 0 )
		{
			float percent = (float)from / ((float)paths[p].points.Count - 1.0f) ;

			// proceed shifts the start earlier only when the result stays at or above 0.
			if( proceed > 0 )
			{
				if( percent - proceed >= 0 )
				{	
					percent -= proceed;
				}
			}

			p0 = paths[p].transform.TransformPoint(paths[p].GetPosition(percent) );
			if( !CameraManager.GetInstance().IsPositionUnderViewPort(p0))
			{
				Vector3 candidate = Vector3.zero;
				
				bool found = false;
				// Steps back 0.033 at a time and stops before going under proceed.
				while( percent - proceed > 0 )
				{
					percent -= .033f;
					candidate = paths[p].transform.TransformPoint(paths[p].GetPosition(percent) );
					if( CameraManager.GetInstance().IsPositionUnderViewPort(candidate))
					{	
						p0 = candidate;
						found = true;
						break;
					}
				}
				if( ! found )
					p0 = Vector3.zero;
				

			}

		}

		return p0;
	}

	/// <summary>
	/// Samples ten points per path and returns the nearest path and a node index derived from the
	/// sample's percent; forward moves to the next node, clamped to the last.
	/// </summary>
	public void GetClostPathNode( Vector3 worldPos, ref int pIndex , ref int pNodeIndex, bool forward = true )
	{
		float minD = float.MaxValue;
		
		Vector3 p0;
		int startIndex = 0;
		int endIndex = paths.Count;

		
		// skip head and tail
		if( paths.Count == 5 )
		{
			// With five paths only indices 1 and 2 are scanned, with four only index 1; any other
			// count scans all.
			startIndex = 1;
			endIndex = 3;
		}
		if( paths.Count == 4 )
		{
			startIndex = 1;
			endIndex = 2;
		}

		float perPer = 1.0f;
		float per = 0;

		float distance;
		int preIndex = 0;
		for( int j = startIndex; j < endIndex; j++ )
		{
			perPer = 1.0f /((float) paths[j].points.Count -1.0f);
			for( int i = 0; i < 10; i ++ )
			{
				
				per = .1f * i;
				p0 = paths[j].transform.TransformPoint(paths[j].GetPosition(per) );
			
				distance = Vector2.Distance( p0 , worldPos );
				if( distance < minD )
				{
					// Five points give perPer 0.25, so a nearest sample at 0.6 maps to node 2, or
					// node 3 when forward.
					preIndex = Mathf.FloorToInt(per/perPer);
					minD = distance;
					pIndex = j;
					pNodeIndex = forward ? Mathf.Min( preIndex+1, paths[j].points.Count -1 ) : preIndex;
				}
			}
		}

		if( forward )
			Debug.Log( "GetClostPathNode pIndex:"+ pIndex + " pNodeIndex:" + pNodeIndex );
		
		
	}

	public void DoHightSpeed()
	{
		// Starts high speed for the stage logic; at stage 0 it also opens a bonus window.
		inHighSpeed = true;
		if( currentStage == 0 )
		{
			inBonus = true;
			bonusExistCounter.Reset();
		}

		if( currentStage -1 >= 0)
		{
			// Sets the leave timer's duration back to its full length, replacing any value
			// UpdateStage copied from the climb timer.
			exitTimes[currentStage-1].duration = exitTimes[currentStage-1].length;

		}

		ChangeBossSpeedLow();
	}

	Car car;

	CPC_WayPoint current;

	Header lockedHeader;

	void EndTutorial()
	{
		TutorialManager.GetInstance().UnSwitchSwipeTutorial();
		inTutorial = false;
		GameStatus.GetInstance().tutorialOnSwipe = 1;
		GameStatus.GetInstance().Save();
	}

	Vector2 skateDirection = Vector2.zero;
	Vector2 skateNormal = Vector2.zero;

	Counter skateTransitionInCounter = new Counter(0.8f);
	public void FlyAt( Vector3 worldPos )
	{
		// A ride is refused while a path is still current, the player is dead or disabled, or no
		// charge is available.
		if( current != null )
			return;

		if( MonoSingleton<Player>.GetInstance().isDead )
			return;

		if( MonoSingleton<Player>.GetInstance().disabled )
			return;

		if( skateCount <= 0 )
			return;

		if( inTutorial )
		{
			EndTutorial();
		}


		ProcedureManager.GetInstance().UpdateSegments();
		// The player is disabled and a charge spent only after a skate has been built.
		if( !GenerateCarProcess(worldPos ) )
			return;
		MonoSingleton<Player>.GetInstance().Disable();

		MonoSingleton<Player>.GetInstance().Ride();
		CostSkate();
		GenerateSignPost( worldPos + ( Vector3.left * 2));

		SoundManager.GetInstance().PlaySound("Play_UI_Shop_Close");

		if(ProcedureManager.GetInstance().GetCurrentSegment() )
		{
			LoginManager.GetInstance().RecordEvent("use_skate", "Type", "skate", "Part", ProcedureManager.GetInstance().GetCurrentSegment().seq);
		}
	}

	void GenerateSignPost( Vector3 worldPos )
	{
		// Placed 2 units left of the tap, parented to the current segment when there is one,
		// otherwise to the manager, with z set to -8.
		GameObject sign = Object.Instantiate( Resources.Load("Prefabs/Entity/Sign") as GameObject) ;
		sign.transform.parent = this.transform;
		sign.transform.position = worldPos;
		if( ProcedureManager.GetInstance().GetCurrentSegment())
			sign.transform.parent = ProcedureManager.GetInstance().GetCurrentSegment().transform;

		sign.transform.position = new Vector3( sign.transform.position.x , sign.transform.position.y, -8 );
	}

	public void BuildCarProcess()
	{
		// Needs a valid fromPathIndex; otherwise car keeps its previous value, which
		// GenerateCarProcess checks.
		if( fromPathIndex >= 0 && fromPathIndex < paths.Count )
		{
			GameObject carObj = Object.Instantiate( Resources.Load("Prefabs/Entity/Skate02") as GameObject) ;
			// The skate lives under the target path's parent but starts at the off-screen point on
			// the from path.
			carObj.transform.parent = paths[targetPathIndex].transform.parent;
			carObj.transform.localPosition = Vector3.zero;
			carObj.GetComponentInChildren<SkateEntity>().transform.position = paths[fromPathIndex].transform.TransformPoint(paths[fromPathIndex].GetPosition(fromNodePercent));
			carObj.GetComponentInChildren<SkateEntity>().transform.rotation = paths[fromPathIndex].GetRotation( fromNodePercent );
			car = carObj.GetComponent<Car>();
		}
	}


	bool skateTranstionIn;
	public void SkateIn()
	{
		// Starts the 0.8 second fly-in that UpdateSkateTransitionIn advances.
		skateTranstionIn = true;
		skateTransitionInCounter.Clamp();
		skateTransitionInCounter.Reset();
	}

	public void SkateOut()
	{
		skateTranstionIn = false;
		if( car )
		{

			car.path = paths[targetPathIndex];
			// Converts the node to a path percent and start time: node 2 of 5 points gives 0.5, so
			// startTime is half of playOnAwakeTime.
			float percent = (float)targetNodeIndex / ((float)paths[targetPathIndex].points.Count - 1.0f) ;

			paths[targetPathIndex].startTime = percent * paths[targetPathIndex].playOnAwakeTime;
			current = paths[targetPathIndex];
			// Subscribes so that the path's OnCompletePath list calls back here and the ride can
			// chain onto the next path.
			current.OnCompletePath.Add( new EventDelegate(this, "OnCompletePath") );

			MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().AddInteractiveOn( car.GetComponentInChildren<Sticker>() );
			MonoSingleton<Player>.GetInstance().Lock(MonoSingleton<Player>.GetInstance().GetLockedHeader<Rigidbody2D>() );

			

			car.GetComponent<Car>().MoveToAndSkate( skateInitSpeed , current.points[targetNodeIndex].position, current.points[targetNodeIndex].rotation );
			MonoSingleton<Player>.GetInstance().Ride();

			Rigidbody2D body = car.GetComponentInChildren<Rigidbody2D>();
			body.gameObject.AddComponent<BounceDeviceChecker>();
			body.gameObject.layer = LayerMask.NameToLayer("Default");

			inSkate = true;

			// The camera uses the skate size until OnCompletePath restores the segment's sizes.
			CameraManager.GetInstance().SetTargetSize( cameraSize );
			CameraManager.GetInstance().SetMaxSpeedSize(cameraSize);

			// A ride always counts as high speed, which also slows the boss.
			DoHightSpeed();
		}
		
	}

	public bool IsInSkateTrans()
	{
		return skateTranstionIn;
	}

	/// <summary>
	/// Maps the counter's progress onto the path from the start point to the target percent,
	/// possibly crossing from one path to another, and blends the skate toward the header.
	/// </summary>
	void UpdateSkateTransitionIn()
	{
		if( skateTranstionIn )
		{
			skateTransitionInCounter.Tick(Time.deltaTime);
			float p = skateTransitionInCounter.Percent();

			int useSwitchIndex = fromPathIndex;
			if( fromPathIndex == targetPathIndex  )	// same CPC_WayPoint
			{
				p = fromNodePercent + (targetNodePercent - fromNodePercent) * p;
			}
			else
			{
				// Across two paths, progress is split by share of distance: from 0.8 to 0.3 gives
				// a span of 0.5 and split 0.4, so p 0.2 maps to 0.9 on the first path and p 0.7 to
				// 0.15 on the second.
				float remainingDistance = 1 - fromNodePercent  + targetNodePercent;
				float split = ( 1 - fromNodePercent ) / remainingDistance;

				if( p > split )
				{
					useSwitchIndex = targetPathIndex;
					p = ( p - split) / (1 - split ) * targetNodePercent;
				}
				else
				{
					p = fromNodePercent +  ( p / split ) * ( 1 - fromNodePercent );
				}
			}

			if( car )
			{
				Vector3 pos = paths[useSwitchIndex].transform.TransformPoint(paths[useSwitchIndex].GetPosition( p ));
				Vector3 toHeader = MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().transform.position - pos;
				toHeader.z = 0;
				// The pull toward the header grows with progress, so at the end the skate sits on
				// the header in x and y.
				car.target.transform.position = pos + toHeader* skateTransitionInCounter.Percent();
				car.target.transform.rotation = paths[useSwitchIndex].GetRotation( p );
			}

			if( skateTransitionInCounter.IsExpired() )
			{
				skateTranstionIn = false;
				SkateOut();
			}

		}

	}

	public bool GenerateCarProcess( Vector3 worldPos )
	{
		// Three charges give the longer ride time.
		bool skateMax = skateCount >= 3;

		skateTimeDuration = new Counter( skateMax ? skateMaxTime : skateTime );
		skateTimeDuration.Reset();

		targetPathIndex = -1;
		targetNodeIndex = -1;
		fromPathIndex = -1;
		GetClostPathNode( worldPos, ref targetPathIndex, ref targetNodeIndex );

		if( targetPathIndex < 0 || targetPathIndex >= paths.Count )
		{
			Debug.LogError( "InValide Path Index" );
			return false;
		}

		// A target on a path's last node moves to node 0 of the next path, which must exist.
		if( targetNodeIndex == paths[targetPathIndex].points.Count - 1 )
		{
			targetPathIndex++;
			targetNodeIndex = 0;
		}

		if( targetPathIndex < 0 || targetPathIndex >= paths.Count )
		{
			Debug.LogError( "InValide Path Index" );
			return false;
		}

		if( targetPathIndex >= 0 )
		{
			GetPrevOutscreenPathAndPercent( targetPathIndex, targetNodeIndex, ref fromPathIndex, ref fromNodePercent );

			// The fly-in target percent comes from the header's position, not from the tapped
			// point.
			GetClosetPathPercent( targetPathIndex, MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().transform.position, ref targetNodePercent, ref skateDirection, ref skateNormal );

			BuildCarProcess();
			if( !car )
				return false;
			SkateIn();

		}
		return true;

	}

	public void OnCompletePath()
	{
		// While the ride timer runs, each finished path hands the skate to the next one; after it
		// runs out, the next path end ends the ride.
		if( inSkate )
		{
			int index = paths.IndexOf( current );
			if( index >= 0 )
			{
				if( current )
				{
					current.OnCompletePath.Clear();
				}

				if( index+1 < paths.Count )
				{
					current = paths[index+1];
					current.OnCompletePath.Add( new EventDelegate(this, "OnCompletePath") );
					car.ChangePath( current );
				}
				else
					Debug.LogError( "Cant Find Path in Part!!!" );
			}
		}
		else
		{
			if( current )
			{

				// Finishing the current segment's own path also leaves that segment and enters the
				// next.
				if( ProcedureManager.GetInstance().GetCurrentSegment() )
				{
					current.OnCompletePath.Clear();

					if( current == ProcedureManager.GetInstance().GetCurrentSegment().path )
					{
						ProcedureManager.GetInstance().GetCurrentSegment().Leave();

						if( ProcedureManager.GetInstance().GetNextSegment())
							ProcedureManager.GetInstance().GetNextSegment().Enter();

						ProcedureManager.GetInstance().UpdateSegments();

					}	
				}

				current = null;
			}

			

			if( car )
			{
				Rigidbody2D body = car.GetComponentInChildren<Rigidbody2D>();
				if( body )
				{
					// The skate body is frozen in place.
					body.bodyType = RigidbodyType2D.Kinematic;
					body.velocity = Vector2.zero;
					body.angularVelocity = 0;
				}

				// Rebasing here keeps the ride's distance out of the next speed sample.
				lastDistance = distance;
			}


			car = null;

			// Ending a ride drops the boss back to stage 0.
			currentStage = 0;

			if( ProcedureManager.GetInstance().GetCurrentSegment() != null )
			{
				CameraManager.GetInstance().SetTargetSize( ProcedureManager.GetInstance().GetCurrentSegment().cameraSize );
				CameraManager.GetInstance().SetMaxSpeedSize(ProcedureManager.GetInstance().GetCurrentSegment().maxCameraSize);
			}


		}
	}

	public void CountX( bool revert )
	{
		// Switching the scoring axis also sets the direction sign and rebases, so the jump between
		// axes is not scored; a call for the axis already active does nothing.
		if( !  scoreCountX )
		{
			scoreRevert = revert;
			scoreCountY = false;
			scoreCountX = true;
			Record();
		}
	}

	public void CountY( bool revert )
	{
		if( !  scoreCountY )
		{
			scoreRevert = revert;
			scoreCountY = true;
			scoreCountX = false;
			Record();
		}
	}

	bool scoreCountY = true;
	bool scoreCountX = false;
	bool scoreRevert = false;

	float lastRecord;
	float lastDistance;

	bool bestScoreHided;

	Counter scoreCheckRate = new Counter(0.1f);
	
	GameObject bestLine;
	/// <summary>
	/// Takes the header's coordinate on the active axis as the new baseline, and the first time
	/// distance beats the stored best, breaks the record line and announces the record.
	/// </summary>
	void Record()
	{
		

		if( scoreCountY )
		{
			lastRecord =  MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().transform.position.y;
		}

		if( scoreCountX )
		{
			lastRecord =  MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().transform.position.x;
		}

		if( distance > GameStatus.GetInstance().dlcBestScore )
		{
			if( !bestScoreHided && bestLine )
			{
				bestLine.GetComponent<RecordLine>().Break();
				bestScoreHided = true;
				GameEventSystem.GetInstance().DispatchEvent( SystemEventType.ShowDLCNewRecord );
			}
		}
		

	}

	public void AddPathAtTop( CPC_WayPoint p )
	{
		// A path is added once and its record markers are checked at that moment.
		if( ! paths.Contains( p ) )
		{
			paths.Add( p );

			UpdateEstDistance( p );
		}
	}

	public void RemovePathAtBottom( CPC_WayPoint p )
	{
		if( paths.Contains( p) )
		{
			paths.Remove(p);
		}
	}

	/// <summary>
	/// Accumulates an estimate of score distance from each new path's rise in y and places the cave
	/// at the last score and the record line at the best score, at the first of 100 samples that
	/// reaches them.
	/// </summary>
	void UpdateEstDistance( CPC_WayPoint c )
	{
		bool checkDLC = (! bestScoreDisplayed && GameStatus.GetInstance().dlcBestScore > 0 )
			|| (! caveDisplayed && GameStatus.GetInstance().dlcLastScore > 0 );

		if( checkDLC)
		{
			
			float currentDis = estDistance;
			Vector3  p0 = c.GetPosition(0);
			Vector3 p = Vector3.zero;
			float dis = 0;
			float percent = 0;
			for( int i = 1; i <= 100 ; i++ )
			{
				percent = 0.01f * i;

				p = c.GetPosition( percent );

				// Rise is measured in the path's local coordinates from its start point.
				dis = p.y - p0.y;
				currentDis = estDistance + dis;

				if( currentDis >= GameStatus.GetInstance().dlcLastScore && !caveDisplayed && GameStatus.GetInstance().dlcLastScore > 0 )
				{
					caveDisplayed = true;
					GameObject cavePrefab = Resources.Load("Prefabs/Entity/Cave") as GameObject;
					if( cavePrefab )
					{
						GameObject cave = Object.Instantiate(cavePrefab);
						cave.transform.parent = this.transform;
						cave.transform.position = c.transform.TransformPoint(p);
						cave.transform.position = new Vector3( cave.transform.position.x, cave.transform.position.y, 0 );
					}
				}

				if( currentDis >= GameStatus.GetInstance().dlcBestScore && !bestScoreDisplayed )
				{
					bestScoreDisplayed = true;
					// extend a bit
					Vector3 p1 = Vector3.zero;
					// Moves the line to the highest of the next five samples, clamped to the path
					// end.
					for( int i1 = 1; i1 <= 5; i1 ++ )
					{

						p1 = c.GetPosition( Mathf.Min(1, percent + 0.01f * i1 ) );
						if( p1.y > p.y )
							p = p1;
					}

					bestLine = Object.Instantiate(Resources.Load("Prefabs/Entity/Record")as GameObject) ;
					bestLine.transform.parent = this.transform;
					
					bestLine.transform.position = c.transform.TransformPoint(p);

					// add rotation;
					Vector3 po = c.GetPosition(0 );
					Vector3 pow = c.transform.TransformPoint(po);
					Vector3 delta = bestLine.transform.position  - pow;
					delta.z = 0;
					// The angle follows the direction from the path start to the line, turned by
					// 270 degrees: a straight-up direction gives 360, no visible turn.
					bestLine.transform.localEulerAngles = new Vector3( 0, 0, Mathf.Atan2( delta.y , delta.x ) * Mathf.Rad2Deg + 270 );

					bestLine.transform.position = new Vector3( bestLine.transform.position.x, bestLine.transform.position.y, -8 );

					bestLine.transform.localScale = new Vector3( 1.5f, 1.5f, 1 );

				}


			}

			// Only updated while markers are pending, and it ends at the estimate for the path's
			// end.
			estDistance = currentDis;

		}
	}

	/// <summary>
	/// Starting offset of the estimate.
	/// </summary>
	float estDistance = -26;
	
	void Update()
	{

		// Nothing runs outside a looped procedure, while the loading panel is up or once the
		// player is dead, so timers and scoring freeze.
		if( !ProcedureManager.GetInstance().looped )
			return;

		if( Panel<LoadingPanel>.GetInstance().gameObject.activeInHierarchy )
			return;

		if( MonoSingleton<Player>.GetInstance().isDead )
		{

			return;
		}

		UpdateSkateCnt();

		// The swipe tutorial ends after five taps since it started, provided the stored tap count
		// was above zero.
		if( inTutorial && MonoSingleton<Player>.GetInstance().tapedCnt - tapedCnt >= 5 && tapedCnt > 0 )
		{
			EndTutorial();
		}

		if( inSkate )
		{
			skateTimeDuration.Tick(Time.deltaTime );
			// Only ends skating; the skate keeps riding until OnCompletePath fires at the end of
			// its path.
			if( skateTimeDuration.IsExpired() )
			{
				inSkate = false;
				skateTimeDuration.Reset();
			}
		}

		speedCheckDuration.Tick(Time.deltaTime );
		if( speedCheckDuration.IsExpired())
		{
			speedCheckDuration.Reset();
			// Gain since the previous sample against the threshold; Interupt and OnCompletePath
			// rebase lastDistance as well.
			float d = distance - lastDistance;
			if( d >= highSpeedDistanceThreshold )
			{
				
				inHighSpeed = true;
			}
			else
			{
				inHighSpeed = false;
			}
			
			lastDistance = distance;
		}

		UpdateStage();
		UpdateBonus();

		UpdateBoss();


		UpdateSkateTransitionIn();

		scoreCheckRate.Tick(Time.deltaTime );
		if( scoreCheckRate.IsExpired())
		{
			scoreCheckRate.Reset();

			if( scoreCountY )
			{
				// Only forward progress counts and rebases: from y 10, reaching 12 adds 2; falling
				// to 11 adds nothing and keeps baseline 12, so climbing to 13 adds 1.
				float score =  MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().transform.position.y - lastRecord;
			
				if( scoreRevert )
					score = -score;

				if( score > 0 )
				{
					distance += score;
					Record();
				}
			}

			if( scoreCountX )
			{
				float score =  MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().transform.position.x - lastRecord;
				
				if( scoreRevert )
					score = -score;
				
				if( score > 0 )
				{
					distance += score;
					Record();
				}
			}
			
		}

	}

	bool inTutorial ;
	int tapedCnt;
	/// <summary>
	/// Removes doors, creatures and platforms from every segment, plus the boss and stage-one
	/// entities.
	/// </summary>
	public void Exit()
	{
		List<ProcedureSegment> segments = ProcedureManager.GetInstance().GetAllSegments();
		if( segments == null )
			return;

		for( int i = 0; i < segments.Count; i++ )
		{
			if( segments[i] )
			{
				SpinDoor[] spinDoors = segments[i].GetComponentsInChildren<SpinDoor>();
				if( spinDoors!= null)
				{
					for( int k = 0; k < spinDoors.Length;k++ )
					{
						spinDoors[k].Break();
						GameObject.Destroy( spinDoors[k].gameObject);
					}
				}

				DangerDoor[] dangerDoor = segments[i].GetComponentsInChildren<DangerDoor>();
				if( dangerDoor != null )
				{
					for( int k = 0; k < dangerDoor.Length;k++ )
					{
						GameObject.Destroy( dangerDoor[k].gameObject);
					}
				}

				Creature[] creatures = segments[i].GetComponentsInChildren<Creature>();
				if( creatures != null )
				{
					for( int k = 0; k < creatures.Length;k++ )
					{
						GameObject.Destroy( creatures[k].gameObject);
					}
				}

				Platform[] platforms = segments[i].GetComponentsInChildren<Platform>();
				if( platforms != null )
				{
					for( int k = 0; k < platforms.Length;k++ )
					{
						GameObject.Destroy( platforms[k].gameObject);
					}
				}
			}
		}

		if( miniGameBoss )
		{
			GameObject.Destroy( miniGameBoss.gameObject );
		}

		if( miniGameStage_One )
		{
			GameObject.Destroy( miniGameStage_One.gameObject );
		}
	}

	public int GetTotalSkateGrade()
	{
		// Score needed for all three charges.
		return  (skateFoodGrade1 + skateFoodGrade2 + skateFoodGrade3);
	}

	void UpdateSkateCnt()
	{
		// Counts how many cumulative thresholds the score meets; the first charge also starts the
		// swipe tutorial once while it is unfinished.
		skateCount = 0;
		if( ScoreManager.GetInstance().score  >= skateFoodGrade1 )
		{
			skateCount ++;
		}

		if( ScoreManager.GetInstance().score >= ( skateFoodGrade1 + skateFoodGrade2 ) )
		{
			skateCount ++;
		}

		if( ScoreManager.GetInstance().score >= ( skateFoodGrade1 + skateFoodGrade2 + skateFoodGrade3) )
		{
			skateCount ++;
		}

		if( skateCount > 0 && GameStatus.GetInstance().tutorialOnSwipe == 0 && !inTutorial )
		{
			inTutorial = true;
			tapedCnt = MonoSingleton<Player>.GetInstance().tapedCnt;
			TutorialManager.GetInstance().SwitchSwipeTutorial();
		}

	}

	public void CostSkate()
	{
		// Three charges empty the score; otherwise one charge's grade is subtracted: 75 with
		// 30/40/50 drops to 35, which UpdateSkateCnt then reads as one charge.
		if( skateCount >= 3 )
		{
			ScoreManager.GetInstance().score = 0;
			skateCount = 0;
		}
		else
		if( skateCount == 2 )
		{
			ScoreManager.GetInstance().score -= skateFoodGrade2;
			skateCount -= 1;
		}
		else
		if( skateCount == 1 )
		{
			ScoreManager.GetInstance().score -= skateFoodGrade1;
			skateCount -= 1;
		}
	}

	public float GetSkatePercent()
	{
		// Progress inside the current tier: score 50 with 30/40/50 gives (50-30)/40 = 0.5, and 120
		// or more gives 1.
		if( ScoreManager.GetInstance().score  < skateFoodGrade1 )
		{
			return (float)ScoreManager.GetInstance().score  / (float)skateFoodGrade1;
		}

		if( ScoreManager.GetInstance().score < ( skateFoodGrade1 + skateFoodGrade2 ) )
		{
			int currentFoodNumber = ScoreManager.GetInstance().score  - skateFoodGrade1;
			return (float)currentFoodNumber  / (float)skateFoodGrade2;
		}

		if( ScoreManager.GetInstance().score < ( skateFoodGrade1 + skateFoodGrade2 + skateFoodGrade3) )
		{
			int currentFoodNumber = (ScoreManager.GetInstance().score - skateFoodGrade1 - skateFoodGrade2);
			
			return (float)currentFoodNumber  / (float)skateFoodGrade3;
		}
		return 1;
	}

	public void Interupt(GameEvent evt )
	{
		// A hit while not skating cancels high speed and restarts speed sampling from the current
		// distance.
		if( ! inSkate )
		{
			inHighSpeed = false;
			lastDistance = distance;
			speedCheckDuration.Reset();
		}
	}
}
