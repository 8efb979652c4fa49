/*
 * Tracks how the player performs in a level (alarms, detection, enemies destroyed, minigames
 * finished and collectibles picked up) and turns it into a total score with a labelled breakdown.
 * Event handlers registered in Start update the counters, and SetCollected records collectibles by
 * id. The tracked fields are marked for serialization, and the collectible dictionary is created
 * fresh only when the singleton is not being restored. GetScore recomputes both the total and the
 * eight ScoreLine entries that GetScoreLines hands out.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Managers;
using UnityEngine;
using Object = UnityEngine.Object;

public class CurrentLevelState : Singleton<CurrentLevelState>
{
    public const int LevelFinishedScore = 1000;
    public const int NoAlarmScore = 1000;
    public const int NotDetectedScore = 1000;
    public const int CollectibleScore = 500;
    public const int AllCollectiblesScore = 1500;
    public const int EnemyDestroyedScore = 500;
    public const int MinigameFinishedScore = 500;
    public const int ParTimeScore = 1000;

    [SerializeThis]
    private bool alarmTriggered;
    [SerializeThis]
    private bool detected;
    [SerializeThis]
    private int enemiesDestroyed;
    [SerializeThis]
    private int minigamesFinished;

    public bool AlarmTriggered { get { return alarmTriggered; } }
    public bool Detected { get { return detected; } }
    public int EnemiesDestroyed { get { return enemiesDestroyed; } }
    public int MinigamesFinished { get { return minigamesFinished; } }

    /// <summary>
    /// Only the keys matter, since every stored value is true; the key count is the number of
    /// distinct collectibles.
    /// </summary>
    [SerializeThis]
    Dictionary<string, bool> collectedCollectibles;
    public int CollectedCount { get { return collectedCollectibles.Count; } }

    /// <summary>
    /// Index order is what GetScore writes: 0 finish, 1 no alarm, 2 not detected, 3 collectibles, 4
    /// all collectibles, 5 enemies, 6 minigames, 7 par time. It is rebuilt on every init and not
    /// serialized.
    /// </summary>
    private ScoreLine[] scoreLines;

    public class ScoreLine
    {
        public string Label;
        public int Score;        

        public ScoreLine(string label)
        {
            Label = label;
            Score = 0;
        }     
    }

    protected override void InitSingleton()
    {
        scoreLines = new[]
                     {
                         new ScoreLine(Language.Get("SCORE_LEVEL_FINISHED")),
                         new ScoreLine(Language.Get("SCORE_NO_ALARM")),
                         new ScoreLine(Language.Get("SCORE_NOT_DETECTED")),
                         new ScoreLine(Language.Get("SCORE_BONUS")),
                         new ScoreLine(Language.Get("SCORE_ALL_BONUSES")),
                         new ScoreLine(Language.Get("SCORE_ENEMY")),
                         new ScoreLine(Language.Get("SCORE_MINIGAME")),
                         new ScoreLine(Language.Get("SCORE_PAR_TIME"))
                     };

        // On restore, collectedCollectibles comes from the save, so it is not replaced.
        if (this.IsBeingDeserialized())
        {
            return;
        }

        collectedCollectibles = new Dictionary<string, bool>();
    }

    void Start()
    {
        EventManager.Register<IntruderFoundAlarmEvent>(IntruderFound);
        EventManager.Register<IntruderDetectedAlarmEvent>(IntruderDetected);
        EventManager.Register<EnemyDestroyedEvent>(EnemyDestroyed);
        EventManager.Register<MinigameFinishedEvent>(MinigameFinished);
    }

    void MinigameFinished(MinigameFinishedEvent data)
    {
        minigamesFinished++;
    }

    void EnemyDestroyed(EnemyDestroyedEvent data)
    {
        enemiesDestroyed++;
    }

    void IntruderDetected(IntruderDetectedAlarmEvent data)
    {
        detected = true;
    }

    void IntruderFound(IntruderFoundAlarmEvent data)
    {
        // An alarm also counts as detection, so it forfeits both the no-alarm and the not-detected
        // bonus.
        detected = true;
        alarmTriggered = true;
    }

    public void SetCollected(string collectibleId)
    {
        // Indexer assignment makes a repeat pickup of the same id overwrite rather than throw or
        // double-count.
        collectedCollectibles[collectibleId] = true;
    }

    public bool IsCollected(string collectibleId)
    {
        return collectedCollectibles.ContainsKey(collectibleId);
    }

    public ScoreLine[] GetScoreLines(bool levelFinished)
    {
        // Called for its side effect of refreshing the lines; the returned array is the shared
        // instance, overwritten by the next call.
        GetScore(levelFinished);
        return scoreLines;
    }

    public int GetScore(bool levelFinished)
    {
        // Example: finished, detected but no alarm, 2 of 2 collectibles, 1 enemy, no minigames,
        // over par gives 1000 + 1000 + 0 + 1000 + 1500 + 500 = 5000.
        int score = 0;

        score += levelFinished ? LevelFinishedScore : 0;
        scoreLines[0].Score = levelFinished ? LevelFinishedScore : 0;

        score += alarmTriggered ? 0 : NoAlarmScore;
        scoreLines[1].Score = alarmTriggered ? 0 : NoAlarmScore;

        score += detected ? 0 : NotDetectedScore;
        scoreLines[2].Score = detected ? 0 : NotDetectedScore;

        score += CollectedCount * CollectibleScore;
        // The localized text is a format string that takes the count, so the label shows how many
        // were collected.
        scoreLines[3].Label = string.Format(Language.Get("SCORE_BONUS"), CollectedCount.ToString());
        scoreLines[3].Score = CollectedCount * CollectibleScore;

        // At least one collectible is required, so a level with zero bonuses does not award the
        // 1500 by default.
        if (CollectedCount > 0 && CollectedCount >= Singleton<LevelPack>.Instance.GetBonusesCount(Singleton<GameManager>.Instance.CurrentLevelIndex))
        {
            score += AllCollectiblesScore;
            scoreLines[4].Score = AllCollectiblesScore;
        }
        else
        {
            scoreLines[4].Score = 0;
        }

        score += enemiesDestroyed * EnemyDestroyedScore;
        scoreLines[5].Label = string.Format(Language.Get("SCORE_ENEMY"), enemiesDestroyed.ToString());
        scoreLines[5].Score = enemiesDestroyed * EnemyDestroyedScore;

        score += minigamesFinished * MinigameFinishedScore;
        scoreLines[6].Label = string.Format(Language.Get("SCORE_MINIGAME"), minigamesFinished.ToString());
        scoreLines[6].Score = minigamesFinished * MinigameFinishedScore;

        // Par time counts only for a finished level whose time is strictly below par. Each
        // qualifying call also fires the Birdie achievement event, including calls made through
        // GetScoreLines.
        if (levelFinished && GameState.CurrentLevelTime < Singleton<LevelPack>.Instance.GetParTime(Singleton<GameManager>.Instance.CurrentLevelIndex))
        {
            score += ParTimeScore;
            scoreLines[7].Score = ParTimeScore;
            EventManager.FireEvent(new EventAchievementReachedPlace(this, AchievementType.Birdie));
        }
        else
        {
            scoreLines[7].Score = 0;
        }

        return score;
    }
    
}
