/*
 * Wraps Google Play Games sign-in, achievements and leaderboards through the Prime31 plugin.
 * Authentication events are hooked on init and unhooked on destroy. A successful sign-in raises
 * PlayerInfoReceived with the player's name and avatar URL, and a failure or sign-out raises
 * CancelSignInScreen. Achievements and scores are sent only while signed in.
 */
using System;
using Prime31;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class GooglePlayServicesManager : Singleton<GooglePlayServicesManager>
    {
        private const string LevelLeaderboardPrefix = "level_";

        public Action CancelSignInScreen;
        public Action<string, string> PlayerInfoReceived;

        /// <summary>
        /// These subscriptions pair with the unsubscriptions in OnDestroy, so a destroyed manager
        /// receives no more events.
        /// </summary>
        protected override void InitSingleton()
        {
            GPGManager.authenticationSucceededEvent += AuthenticationSucceeded;
            GPGManager.authenticationFailedEvent += AuthenticationFailed;
        }

        private void OnDestroy()
        {
            GPGManager.authenticationSucceededEvent -= AuthenticationSucceeded;
            GPGManager.authenticationFailedEvent -= AuthenticationFailed;
        }

        public bool IsSignedIn()
        {
            return PlayGameServices.isSignedIn();
        }

        public void SignIn()
        {
            // When already signed in, no authentication event follows, so success is handled
            // directly with a null player id, which the handler does not use.
            if (IsSignedIn())
                AuthenticationSucceeded(null);
            else
                PlayGameServices.authenticate();
        }

        public void SignOut()
        {
            PlayGameServices.signOut();
            if (CancelSignInScreen != null)
                CancelSignInScreen();
        }

        private void AuthenticationSucceeded(string playerId)
        {
            GPGPlayerInfo player = PlayGameServices.getLocalPlayerInfo();
            if (PlayerInfoReceived != null)
                PlayerInfoReceived(player.name, player.avatarUrl);
        }

        private void AuthenticationFailed(string error)
        {
            Debug.Log("Google Play sign-in failed: " + error);
            if (CancelSignInScreen != null)
                CancelSignInScreen();
        }

        public void SynchronizeAchievements()
        {
            // Re-sends every earned achievement, and each unlock is skipped when not signed in.
            foreach (Achievement achievement in GameState.GetAchievements())
            {
                if (achievement.IsEarned)
                    UnlockAchievement(achievement);
            }
        }

        public void UnlockAchievement(Achievement achievement)
        {
            if (IsSignedIn())
                PlayGameServices.unlockAchievement(achievement.Id.ToString(), true);
        }

        public void SubmitLevelTime(EventSubmitLevelTime data)
        {
            if (IsSignedIn())
                PlayGameServices.submitScore(LevelLeaderboardPrefix + (data.LevelIndex + 1), (long)data.Time.TotalMilliseconds);
        }
    }
}
