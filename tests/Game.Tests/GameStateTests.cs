/*
 * Pushes records, settings and an achievement into GameState, reloads the profile through Restart,
 * and checks what comes back. Every test begins from a loaded profile. After a Restart, the
 * asserts see only what reached storage. The three tests cover separate rules: values survive a
 * reload, an unreadable stored state yields a new profile's defaults, and a worse run never
 * replaces a record.
 */
using System;
using Assets.Scripts.Managers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GameStateTests : SceneTest
    {
        public GameStateTests()
        {
            // xUnit builds a new instance for each test, so this load runs before every Fact.
            Profile.Load();
        }

        // The program starts again: PlayerPrefs and GameState read back what is on disk.
        static void Restart()
        {
            Host.PersistentDataPath = Application.persistentDataPath;
            Profile.Load();
        }

        [Fact]
        public void ProfileSurvivesRestart()
        {
            GameState.UpdateLevelBestTime(2, TimeSpan.FromSeconds(95));
            GameState.UpdateLevelBestScore(2, 3500);
            GameState.UpdateLevelBestCollectibles(2, 3);
            GameState.UnlockGfxOptions = true;
            GameState.MusicVolume = 40;
            GameState.GameMode = (int)GameMode.Countdown;
            // The achievement is unlocked by index 12, and the asserts below expect it to read
            // back as Condor while Birdie stays unearned.
            GameState.UnlockAchievement(12);
            Restart();

            Assert.Equal(TimeSpan.FromSeconds(95), GameState.GetLevelBestTime(2));
            Assert.Equal(3500, GameState.GetLevelBestScore(2));
            Assert.Equal(3, GameState.GetLevelCollectedCount(2));
            Assert.Equal(40, GameState.MusicVolume);
            Assert.True(GameState.UnlockGfxOptions);
            Assert.Equal((int)GameMode.Countdown, GameState.GameMode);
            Assert.True(GameState.GetAchievement(AchievementType.Condor).IsEarned);
            Assert.False(GameState.GetAchievement(AchievementType.Birdie).IsEarned);
        }

        [Fact]
        public void DamagedSaveFallsBackToNewProfile()
        {
            GameState.UpdateLevelBestScore(0, 2000);
            GameState.SaveData();
            // The real state is saved first and then overwritten under the same key. The asserts
            // then show that it is dropped as a whole, so the saved 2000 reads back as 0.
            PlayerPrefs.SetString("SellerioState", "bm90IGEgcHJvZmlsZQ==");
            PlayerPrefs.Save();
            Restart();

            Assert.Equal(0, GameState.GetLevelBestScore(0));
            // The values -1, 90 and 12 achievements are a new profile's defaults, as these asserts
            // fix them.
            Assert.Equal(-1, GameState.CurrentLevel);
            Assert.Equal(90, GameState.MusicVolume);
            Assert.Equal(12, GameState.GetAchievements().Count);
        }

        [Fact]
        public void RecordsKeepTheBestRun()
        {
            // Each record gets the better value first: 80 s beats 120 s, so time keeps the smaller
            // value, while score and collectibles keep the larger.
            GameState.UpdateLevelBestTime(1, TimeSpan.FromSeconds(80));
            GameState.UpdateLevelBestTime(1, TimeSpan.FromSeconds(120));
            GameState.UpdateLevelBestScore(1, 4000);
            GameState.UpdateLevelBestScore(1, 2500);
            GameState.UpdateLevelBestCollectibles(1, 2);
            GameState.UpdateLevelBestCollectibles(1, 1);

            Assert.Equal(TimeSpan.FromSeconds(80), GameState.GetLevelBestTime(1));
            Assert.Equal(4000, GameState.GetLevelBestScore(1));
            Assert.Equal(2, GameState.GetLevelCollectedCount(1));
            // This total is tracked apart from the best-collectibles record, which already holds
            // 2. The first call with 2 still reports a change, and the repeat with the same value
            // does not.
            Assert.True(GameState.UpdateLevelOverallCollectibles(1, 2));
            Assert.False(GameState.UpdateLevelOverallCollectibles(1, 2));
        }
    }
}
