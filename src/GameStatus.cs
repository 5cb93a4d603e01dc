/*
 * Holds the player's run progress, scores, settings and consent values as public fields and
 * mirrors them to Unity PlayerPrefs. Init calls Load, so once the singleton is initialised the
 * fields hold either stored values or Load's defaults. Save writes every field back and flushes.
 * ClearGPP and ClearSetting reset groups of fields in memory only, so a reset is kept only if Save
 * runs afterwards. Most keys are the stored "UniqueID" string plus a dot and the field name, which
 * gives each id its own set of keys. loopMode, loopModePlayed and saveDataWarning use fixed "ID."
 * keys shared by all ids.
 */
using System;
using Random = System.Random;
using System.Text;
using UnityEngine;

public class GameStatus : Singleton<GameStatus>
{
    /// <summary>
    /// Resets the per-run progress counters, timers and accumulated score parts. hp, maxHp, score,
    /// bestScore and all settings are left untouched.
    /// </summary>
    public void ClearGPP()
    {
        enemyKilled = 0;
        playerReachedPart = 0;
        playerSavedFood = 0;
        // A run restarts with playerIsAlive at 1, which is also the value Load uses when nothing
        // is stored.
        playerIsAlive = 1;
        playerReachedSceneType = 0;
        estimateTime = 0;
        passedTime = 0;
        // playerVisitIndex is reset to -1, while the other counters here go to 0.
        playerVisitIndex = -1;
        playTime = 0;
        playerDeadTimes = 0;
        passedDistance = 0;
        foodScoreAcc = 0;
        timeScoreAcc = 0;
    }

    /// <summary>
    /// Resets the tutorial values except tutorialOnComic, the two DLC scores, the two location
    /// values and loopModePlayed. Mute settings, consent values and loopMode are kept.
    /// </summary>
    public void ClearSetting()
    {
        tutorialDone = 0;
        tutorialOnAttack = 0;
        tutorialOnShop = 0;
        tutorialOnSlip = 0;
        tutorialOnSwipe = 0;

        dlcBestScore = 0;
        dlcLastScore = 0;

        locationInChina = 0;
        locationInEEA = 0;

        loopModePlayed = 0;
    }

    /// <summary>
    /// base.Init runs first so the singleton's own setup is done before the fields are filled from
    /// storage.
    /// </summary>
    public override void Init()
    {
        base.Init();
        Load();
    }

    public void Save()
    {

        // The id is read again on every Save. If "UniqueID" changes between calls, the next Save
        // writes to a different key set and leaves the old one as it was.
        string uniqueId = PlayerPrefs.GetString("UniqueID");

        // Key example: with a stored id of "p1", this line writes "p1.enemyKilled".
        PlayerPrefs.SetInt(uniqueId + ".enemyKilled", enemyKilled);

        PlayerPrefs.SetInt(uniqueId + ".hp", hp);
        PlayerPrefs.SetInt(uniqueId + ".maxHp", maxHp);
        PlayerPrefs.SetInt(uniqueId + ".score", score);
        PlayerPrefs.SetInt(uniqueId + ".bestScore", bestScore);

        PlayerPrefs.SetInt(uniqueId + ".foodScoreAcc", foodScoreAcc);
        PlayerPrefs.SetInt(uniqueId + ".timeScoreAcc", timeScoreAcc);
        PlayerPrefs.SetInt(uniqueId + ".currentSceneType", currentSceneType);

        PlayerPrefs.SetInt(uniqueId + ".playerVisitIndex", playerVisitIndex);
        PlayerPrefs.SetInt(uniqueId + ".playerReachedPart", playerReachedPart);

        PlayerPrefs.SetInt(uniqueId + ".playerSavedHp", playerSavedHp);
        PlayerPrefs.SetInt(uniqueId + ".playerSavedFood", playerSavedFood);

        PlayerPrefs.SetInt(uniqueId + ".playerIsAlive", playerIsAlive);
        PlayerPrefs.SetInt(uniqueId + ".playerReachedSceneType", playerReachedSceneType);
        PlayerPrefs.SetInt(uniqueId + ".playerDeadTimes", playerDeadTimes);

        // Timers and distance go through SetFloat, while the other counters are stored as ints.
        PlayerPrefs.SetFloat(uniqueId + ".estimateTime", estimateTime);
        PlayerPrefs.SetFloat(uniqueId + ".passedTime", passedTime);
        PlayerPrefs.SetFloat(uniqueId + ".passedDistance", passedDistance);
        PlayerPrefs.SetFloat(uniqueId + ".playTime", playTime);

        // The data strings are stored as they are; whatever format they hold is parsed outside
        // this class.
        PlayerPrefs.SetString(uniqueId + ".achievementData", achievementData);
        PlayerPrefs.SetString(uniqueId + ".playerRecodData", playerRecodData);
        PlayerPrefs.SetString(uniqueId + ".powerUpData", powerUpData);
        PlayerPrefs.SetString(uniqueId + ".playerDisplayName", playerDisplayName);
        PlayerPrefs.SetString(uniqueId + ".language", language);

        PlayerPrefs.SetInt(uniqueId + ".muteSE", muteSE);
        PlayerPrefs.SetInt(uniqueId + ".muteBGM", muteBGM);
        PlayerPrefs.SetInt(uniqueId + ".muteVibration", muteVibration);
        PlayerPrefs.SetInt(uniqueId + ".tutorialOnShop", tutorialOnShop);
        PlayerPrefs.SetInt(uniqueId + ".tutorialOnComic", tutorialOnComic);
        PlayerPrefs.SetInt(uniqueId + ".tutorialDone", tutorialDone);
        PlayerPrefs.SetInt(uniqueId + ".tutorialOnAttack", tutorialOnAttack);
        PlayerPrefs.SetInt(uniqueId + ".tutorialOnSlip", tutorialOnSlip);
        PlayerPrefs.SetInt(uniqueId + ".tutorialOnSwipe", tutorialOnSwipe);

        PlayerPrefs.SetInt(uniqueId + ".agreePrivacy", agreePrivacy);
        PlayerPrefs.SetInt(uniqueId + ".finishedBossCnt", finishedBossCnt);
        PlayerPrefs.SetInt(uniqueId + ".storyUnlockedCnt", storyUnlockedCnt);

        PlayerPrefs.SetInt(uniqueId + ".loginWithGuest", loginWithGuest);
        PlayerPrefs.SetInt(uniqueId + ".dlcBestScore", dlcBestScore);
        PlayerPrefs.SetInt(uniqueId + ".dlcLastScore", dlcLastScore);

        PlayerPrefs.SetInt(uniqueId + ".locationInChina", locationInChina);
        PlayerPrefs.SetInt(uniqueId + ".locationInEEA", locationInEEA);
        PlayerPrefs.SetInt(uniqueId + ".agreeGdprInChina", agreeGdprInChina);

        // These three keys have no id prefix, so every id on the device shares them.
        PlayerPrefs.SetInt("ID.loopMode", loopMode);
        PlayerPrefs.SetInt("ID.loopModePlayed", loopModePlayed);
        PlayerPrefs.SetInt("ID.saveDataWarning", saveDataWarning);

        // PlayerPrefs.Save flushes the pending writes to disk. Without it, they are written only
        // when Unity saves preferences on its own, such as on a normal quit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Mirrors Save: every key Save writes is read back with the same name and type. A missing key
    /// yields the default given on its line.
    /// </summary>
    public void Load()
    {
        // This must be the same id that Save used, or every lookup below misses and returns its
        // default.
        string uniqueId = PlayerPrefs.GetString("UniqueID");
        enemyKilled = PlayerPrefs.GetInt(uniqueId + ".enemyKilled", 0);

        // hp and maxHp default to 1 rather than 0 when no save exists.
        hp = PlayerPrefs.GetInt(uniqueId + ".hp", 1);
        maxHp = PlayerPrefs.GetInt(uniqueId + ".maxHp", 1);
        score = PlayerPrefs.GetInt(uniqueId + ".score", 0);
        bestScore = PlayerPrefs.GetInt(uniqueId + ".bestScore", 0);

        foodScoreAcc = PlayerPrefs.GetInt(uniqueId + ".foodScoreAcc", 0);
        timeScoreAcc = PlayerPrefs.GetInt(uniqueId + ".timeScoreAcc", 0);
        currentSceneType = PlayerPrefs.GetInt(uniqueId + ".currentSceneType", 0);

        playerVisitIndex = PlayerPrefs.GetInt(uniqueId + ".playerVisitIndex", 0);
        playerReachedPart = PlayerPrefs.GetInt(uniqueId + ".playerReachedPart", 0);

        // playerSavedHp also defaults to 1 when the key is missing.
        playerSavedHp = PlayerPrefs.GetInt(uniqueId + ".playerSavedHp", 1);
        playerSavedFood = PlayerPrefs.GetInt(uniqueId + ".playerSavedFood", 0);

        playerIsAlive = PlayerPrefs.GetInt(uniqueId + ".playerIsAlive", 1);
        playerReachedSceneType = PlayerPrefs.GetInt(uniqueId + ".playerReachedSceneType", 0);
        playerDeadTimes = PlayerPrefs.GetInt(uniqueId + ".playerDeadTimes", 0);

        estimateTime = PlayerPrefs.GetFloat(uniqueId + ".estimateTime", 0f);
        passedTime = PlayerPrefs.GetFloat(uniqueId + ".passedTime", 0f);

        passedDistance = PlayerPrefs.GetFloat(uniqueId + ".passedDistance", 0f);
        playTime = PlayerPrefs.GetFloat(uniqueId + ".playTime", 0f);

        // Missing strings come back as string.Empty.
        achievementData = PlayerPrefs.GetString(uniqueId + ".achievementData", string.Empty);
        playerRecodData = PlayerPrefs.GetString(uniqueId + ".playerRecodData", string.Empty);
        powerUpData = PlayerPrefs.GetString(uniqueId + ".powerUpData", string.Empty);
        playerDisplayName = PlayerPrefs.GetString(uniqueId + ".playerDisplayName", string.Empty);
        language = PlayerPrefs.GetString(uniqueId + ".language", string.Empty);

        muteSE = PlayerPrefs.GetInt(uniqueId + ".muteSE", 0);
        muteBGM = PlayerPrefs.GetInt(uniqueId + ".muteBGM", 0);
        muteVibration = PlayerPrefs.GetInt(uniqueId + ".muteVibration", 0);
        tutorialOnShop = PlayerPrefs.GetInt(uniqueId + ".tutorialOnShop", 0);
        tutorialOnComic = PlayerPrefs.GetInt(uniqueId + ".tutorialOnComic", 0);
        tutorialDone = PlayerPrefs.GetInt(uniqueId + ".tutorialDone", 0);
        tutorialOnAttack = PlayerPrefs.GetInt(uniqueId + ".tutorialOnAttack", 0);
        tutorialOnSlip = PlayerPrefs.GetInt(uniqueId + ".tutorialOnSlip", 0);
        tutorialOnSwipe = PlayerPrefs.GetInt(uniqueId + ".tutorialOnSwipe", 0);

        agreePrivacy = PlayerPrefs.GetInt(uniqueId + ".agreePrivacy", 0);
        finishedBossCnt = PlayerPrefs.GetInt(uniqueId + ".finishedBossCnt", 0);
        storyUnlockedCnt = PlayerPrefs.GetInt(uniqueId + ".storyUnlockedCnt", 0);

        loginWithGuest = PlayerPrefs.GetInt(uniqueId + ".loginWithGuest", 0);
        dlcLastScore = PlayerPrefs.GetInt(uniqueId + ".dlcLastScore", 0);
        dlcBestScore = PlayerPrefs.GetInt(uniqueId + ".dlcBestScore", 0);

        locationInChina = PlayerPrefs.GetInt(uniqueId + ".locationInChina", 0);
        locationInEEA = PlayerPrefs.GetInt(uniqueId + ".locationInEEA", 0);
        agreeGdprInChina = PlayerPrefs.GetInt(uniqueId + ".agreeGdprInChina", 0);

        // Read from the fixed "ID." keys, regardless of the current id.
        loopMode = PlayerPrefs.GetInt("ID.loopMode", 0);
        loopModePlayed = PlayerPrefs.GetInt("ID.loopModePlayed", 0);
        saveDataWarning = PlayerPrefs.GetInt("ID.saveDataWarning", 0);
    }

    /// <summary>
    /// The public fields below are the in-memory state; changes to them are lost unless Save runs.
    /// </summary>
    public int enemyKilled;

    public int hp;
    public int maxHp;
    public int score;
    public int bestScore;
    public int foodScoreAcc;

    public int timeScoreAcc;
    public int currentSceneType;
    public int playerVisitIndex;
    public int playerReachedPart;
    public int playerSavedHp;


    public int playerSavedFood;
    public int playerIsAlive;
    public int playerReachedSceneType;
    public int playerDeadTimes;

    /// <summary>
    /// These float fields are persisted with SetFloat and read back with GetFloat.
    /// </summary>
    public float playTime;
    public float estimateTime;
    public float passedTime;

    public float passedDistance;

    public string achievementData;
    public string playerRecodData;
    public string powerUpData;
    public string playerDisplayName;
    public string language;


    /// <summary>
    /// Audio, vibration and tutorial settings are stored as ints. ClearSetting resets the tutorial
    /// values but not the mute values.
    /// </summary>
    public int muteSE;
    public int muteBGM;
    public int muteVibration;
    public int tutorialOnShop;
    public int tutorialOnComic;
    public int tutorialOnAttack;
    public int tutorialOnSlip;
    public int tutorialDone;
    public int tutorialOnSwipe;

    public int agreePrivacy;
    public int finishedBossCnt;
    public int storyUnlockedCnt;

    public int loginWithGuest;
    public int dlcBestScore;
    public int dlcLastScore;

    public int locationInChina;
    public int locationInEEA;
    public int agreeGdprInChina;
    public int saveDataWarning;
    public int loopMode;
    public int loopModePlayed;
}
