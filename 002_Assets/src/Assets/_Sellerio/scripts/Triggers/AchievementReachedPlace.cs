/*
 * When triggered, fires an achievement-reached event carrying the configured AchievementType, and
 * throws if the type was left as None.
 */
using System;

using Assets.Scripts.Managers;

using UnityEngine;

namespace Assets.Scripts.Triggers
{
    public class AchievementReachedPlace : Triggerable
    {
        public AchievementType AchievementType;

        protected override bool DoTrigger(int triggerState, GameObject sender)
        {
            if(AchievementType == AchievementType.None)
                throw new Exception("AchievementType.None");

            EventManager.FireEvent(new EventAchievementReachedPlace(this, AchievementType));

            return true;
        }
    }
}
