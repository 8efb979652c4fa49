/*
 * Routes game events to Unity Analytics and to GooglePlayServicesManager. InitSingleton registers
 * handlers for seven event types, and OnDestroy unregisters the same seven. Room timing works as a
 * pair: a start event stores the room name and start data, and a stop event reports Room_Solved
 * with the level, room and elapsed seconds. Custom analytics events are logged through
 * DebugAnalytics and forwarded unchanged. Achievement events mark the matching Achievement as
 * earned before unlocking it.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Events;
using UnityEngine;
using System.Linq;
using UnityEngine.Cloud.Analytics;

namespace Assets.Scripts.Managers
{
    /// <summary>
    /// A plain serializable achievement record. IsEarned is the only property that code here
    /// changes after construction.
    /// </summary>
    [Serializable]
    public class Achievement
    {
        public Achievement(AchievementType type, uint id, string name, string description, int gamerscore, bool isEarned, bool isSecret, string pictureUrl)
        {
            this.AchievementType = type;
            this.Id = id;
            this.Name = name;
            this.Description = description;
            this.Gamerscore = gamerscore;
            this.IsEarned = isEarned;
            this.IsSecret = isSecret;
            this.PictureUrl = pictureUrl;
        }

        public AchievementType AchievementType { get; set; }
        public uint Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Gamerscore { get; set; }
        public bool IsEarned { get; set; }
        public bool IsSecret { get; set; }
        public string PictureUrl { get; set; }
    }
    
    public class ServicesManager : Singleton<ServicesManager>
    {
        /// <summary>
        /// Set together by StartAnalyticsTimedEvent and read by StopAnalyticsTimedEvent, so a stop
        /// is always measured against the most recent start.
        /// </summary>
        [SerializeThis] private string _activeRoomID;
        [SerializeThis] private EventStartAnalyticsTimedEvent _startData;

        protected override void InitSingleton ()
        {
            EventManager.Register<EventAchievementReachedPlace>(AchievementReachedPlace);
            EventManager.Register<EventSubmitLevelScore>(SubmitLevelScore);
            EventManager.Register<EventSubmitLevelTime>(SubmitLevelTime);
            EventManager.Register<EventSendAnalyticsEvent>(SendAnalyticsEvent);
            EventManager.Register<EventSendAnalyticsError>(SendAnalyticsError);
            EventManager.Register<EventStartAnalyticsTimedEvent>(StartAnalyticsTimedEvent);
            EventManager.Register<EventStopAnalyticsTimedEvent>(StopAnalyticsTimedEvent);
        }

        void StopAnalyticsTimedEvent(EventStopAnalyticsTimedEvent data)
        {
            // An empty or null name falls back to the room from the last start event.
            string usedRoomName = string.IsNullOrEmpty(data.Name) ? _activeRoomID : data.Name;

            // The level is reported 1-based, so index 0 is sent as "1". Time_S is the difference
            // between current real time and the start's TimeFromStartup, e.g. 130.5 - 100.0 =
            // 30.5.
            var timerEvent = new Dictionary<string, object> {
                { "Level", string.Empty + (Singleton<GameManager>.Instance.CurrentLevelIndex +1) },
                { "Room_Name", usedRoomName },
                { "Time_S", Time.realtimeSinceStartup - _startData.TimeFromStartup }
            };

            DebugAnalytics(AnalyticsEvent.Room_Solved.ToString(), timerEvent);
            var response = UnityAnalytics.CustomEvent(AnalyticsEvent.Room_Solved.ToString(), timerEvent);

            // The result is only logged; a failed send is not retried.
            if (response != AnalyticsResult.Ok)
            {
                Debug.Log("ANALYTICS FAIL: " + response + " (" + data.Name + ")");
            }
            else
            {
                Debug.Log("ANALYTICS EVENT: " + response + " (" + data.Name + ")");
            }
        }

        void StartAnalyticsTimedEvent(EventStartAnalyticsTimedEvent data)
        {
            // A new start overwrites the previous one, so only one timed room is tracked at a
            // time.
            _activeRoomID = data.Name;
            _startData = data;
        }

        void SendAnalyticsError(EventSendAnalyticsError data)
        {
        }

        void SendAnalyticsEvent(EventSendAnalyticsEvent data)
        {
            DebugAnalytics(data.Name, data.Parameters);

            // "custom" event that serves "as is" in order to track events not available in Unity Analytics Standard Events
            AnalyticsResult response = UnityAnalytics.CustomEvent(data.Name, data.Parameters);

            if (response != AnalyticsResult.Ok)
            {
                Debug.Log("ANALYTICS FAIL: " + response + " (" + data.Name + ")");
            }
        }

        private void SubmitLevelTime(EventSubmitLevelTime data)
        {
            GooglePlayServicesManager.Instance.SubmitLevelTime(data);
        }

        private void SubmitLevelScore(EventSubmitLevelScore data)
        {
        }

        private void AchievementReachedPlace(EventAchievementReachedPlace data)
        {
            // First throws if GameState holds no achievement of this type.
            Achievement achievement = GameState.GetAchievements().First(a => a.AchievementType.Equals(data.AchievementType));
            achievement.IsEarned = true;
            GooglePlayServicesManager.Instance.UnlockAchievement(achievement);
        }
        
        /// <summary>
        /// Unregisters exactly the handlers that InitSingleton registered.
        /// </summary>
        private void OnDestroy()
        {
            EventManager.Unregister<EventAchievementReachedPlace>(AchievementReachedPlace);
            EventManager.Unregister<EventSubmitLevelScore>(SubmitLevelScore);
            EventManager.Unregister<EventSubmitLevelTime>(SubmitLevelTime);

            EventManager.Unregister<EventSendAnalyticsEvent>(SendAnalyticsEvent);
            EventManager.Unregister<EventSendAnalyticsError>(SendAnalyticsError);
            EventManager.Unregister<EventStartAnalyticsTimedEvent>(StartAnalyticsTimedEvent);
            EventManager.Unregister<EventStopAnalyticsTimedEvent>(StopAnalyticsTimedEvent);
        }



        ///// ANALYTICS

        public enum AnalyticsEvent
        {
            /// <summary>
            /// Member names become event names through ToString, as Room_Solved does in
            /// StopAnalyticsTimedEvent.
            /// </summary>
            MainMenu_Displayed,
            Level_Started,
            Level_Completed,
            Room_Solved,
            Game_Saved,
            Game_InGameMenu_ExitToMainMenu,
            Wobling_Saved,

            Sellerio_Killed,
            Sellerio_DetectedBy_LaserArray,
            Sellerio_DetectedBy_LaserGrid,
            Sellerio_DetectedBy_SecurityScanner,
            Sellerio_DetectedBy_TeslaCoil
        };

        /// <summary>
        /// Logs the event name and every parameter, or a warning line when the parameter dictionary
        /// is null.
        /// </summary>
        void DebugAnalytics(string eventName, Dictionary<string, object> parameters)
        {
            Debug.Log("======== ANALYTICS EVENT RAISED");
            Debug.Log(eventName);
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> k in parameters)
                {
                    Debug.Log("- " + k.Key + " : " + k.Value);
                }
            }
            else
            {
                Debug.Log("- WARNING, NO PARAMS ");
            }

            Debug.Log("========================");
        }
    }
}
