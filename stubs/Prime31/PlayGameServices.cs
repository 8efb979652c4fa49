// Stand-in for Prime31's Play Game Services plug-in (not available): the player is never signed in, sign-in fails
// with GPGManager.authenticationFailedEvent, and the leaderboards are only logged.
using System;
using UnityEngine;

namespace Prime31
{
    public static class PlayGameServices
    {
        public static bool isSignedIn()
        {
            return false;
        }

        /// <summary>
        /// Sign-in fails at once, within this call. The plug-in instead shows Google sign-in and
        /// reports later through GPGManager's events.
        /// </summary>
        public static void authenticate()
        {
            Debug.Log("Play Game Services: sign-in failed (service not available)");
            GPGManager.authenticationFailedEvent("service not available");
        }

        public static void signOut()
        {
        }

        public static GPGPlayerInfo getLocalPlayerInfo()
        {
            return null;
        }

        public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
        {
            Debug.Log("Play Game Services: achievement " + achievementId + " not sent (not signed in)");
        }

        public static void submitScore(string leaderboardId, long score)
        {
            Debug.Log("Play Game Services: score " + score + " for " + leaderboardId + " not sent (not signed in)");
        }

        public static void showLeaderboards()
        {
            Debug.Log("Play Game Services: leaderboards not shown (not signed in)");
        }
    }

    public static class GPGManager
    {
        public static Action<string> authenticationSucceededEvent = delegate { };
        public static Action<string> authenticationFailedEvent = delegate { };
    }

    public class GPGPlayerInfo
    {
        public string name;
        public string avatarUrl;
    }
}
