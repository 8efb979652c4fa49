/*
 * Three events for the services side, each passing its sender to BaseEvent and carrying read-only
 * data. One carries a level time with the level's index, one carries nothing beyond the sender,
 * and one carries an achievement type.
 */
using System;

namespace Assets.Scripts.Managers
{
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
        /// <summary>
        /// Holds only the sender, so handlers get no score value from the event itself.
        /// </summary>
        public EventSubmitLevelScore(object sender) : base(sender) { }
    }

    public class EventAchievementReachedPlace : BaseEvent
    {
        public EventAchievementReachedPlace(object sender, AchievementType achievementType) : base(sender)
        {
            AchievementType = achievementType;
        }

        public AchievementType AchievementType { get; private set; }
    }
}
