using System;

namespace Assets.Scripts.Managers
{
    /// <summary> A new best time of the level LevelIndex, for the leaderboards. </summary>
    public class EventSubmitLevelTime : BaseEvent
    {
        public EventSubmitLevelTime(object sender, TimeSpan time, int levelIndex) : base(sender)
        {
            Time = time;
            LevelIndex = levelIndex;
        }

        public TimeSpan Time { get; private set; }
        public int LevelIndex { get; private set; }
    }

    public class EventSubmitLevelScore : BaseEvent
    {
        public EventSubmitLevelScore(object sender) : base(sender) { }
    }

    /// <summary> An achievement earned by reaching a place or a goal. </summary>
    public class EventAchievementReachedPlace : BaseEvent
    {
        public EventAchievementReachedPlace(object sender, AchievementType achievementType) : base(sender)
        {
            AchievementType = achievementType;
        }

        public AchievementType AchievementType { get; private set; }
    }
}
