/*
 * Builds a main menu scene and level 1 through Host, loads the level from the menu through
 * GameManager, then drives music, audio queues, analytics, achievements, sign-in and the live tile
 * by firing events or calling managers and stepping time. LoadLevel registers both scenes, loads
 * the menu, steps one frame, then loads scene 2 and runs 0.1 s. Its optional callback adds a
 * test's own objects while the level scene is built. The calm, alarm and lift fields are filled
 * only when that scene is built, so they are valid only after LoadLevel returns. Private
 * serialized fields of the music classes are filled by reflection through Set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Events;
using Assets.Scripts.Managers;
using Assets.Scripts.Triggers;
using Microsoft.Phone.Shell;
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Music, services and the live tile.
    public class MusicAndServicesTests : SceneTest
    {
        /// <summary>
        /// Sources of the level's three playlists, in the order MusicManager receives them: index 0
        /// calm, 1 alarm, 2 lift.
        /// </summary>
        AudioSource calm, alarm, lift;

        public MusicAndServicesTests()
        {
            // The profile of a first run (GameState is loaded once per process).
            Profile.Load();
        }

        // The main menu (kept managers, menu music), then level 1 loaded from it as the menu does: the level's own
        // music (calm, alarm and lift playlists), its state and a camera.
        void LoadLevel(Action extra = null)
        {
            Host.RegisterScene(1, "MainMenu", () =>
            {
                var managers = new GameObject("Managers");
                // PersistentObject marks these as the kept managers; the level scene builds no
                // managers of its own and relies on these.
                managers.AddComponent<PersistentObject>();
                managers.AddComponent<GameManager>();
                managers.AddComponent<LevelPackEpisode1>().Thumbnails = new Material[8];
                managers.AddComponent<ServicesManager>();
                managers.AddComponent<GooglePlayServicesManager>();
                managers.AddComponent<GameConfig>();
                Music(Playlist(new GameObject("MenuMusic"), out _));
            });
            // Scene index 2 is the one GameManager.LoadLevel(2) opens below, while index 1 is only
            // opened directly by Host.LoadScene.
            Host.RegisterScene(2, "Ep1-Lvl01", () =>
            {
                new GameObject("CurrentLevelState").AddComponent<CurrentLevelState>();
                Music(Playlist(new GameObject("Calm"), out calm), Playlist(new GameObject("Alarm"), out alarm), Playlist(new GameObject("Lift"), out lift));
                if (extra != null)
                    extra();
            });
            Host.LoadScene(1);
            // One step puts the menu scene in place before the level is loaded from it, as the
            // menu itself would.
            Host.Step();
            GameManager.Instance.LoadLevel(2);
            // 0.1 s gives the loaded level some frames before a test acts on it.
            Host.Run(0.1f);
        }

        /// <summary>
        /// Each scene built here gets its own tagged main camera and a MusicManager whose private
        /// playlists list is set by reflection, in argument order.
        /// </summary>
        static void Music(params MusicPlaylist[] playlists)
        {
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var music = new GameObject("Music").AddComponent<MusicManager>();
            Set(music, "playlists", playlists.ToList());
        }

        static MusicPlaylist Playlist(GameObject owner, out AudioSource source)
        {
            source = owner.AddComponent<AudioSource>();
            // 100000 samples at 1000 Hz make a 100 s clip, longer than any test here runs, so no
            // song ends on its own.
            source.clip = AudioClip.Create("song", 100000, 1, 1000, false);
            var song = new MusicSong();
            Set(song, "source", source);
            var playlist = new MusicPlaylist();
            Set(playlist, "songs", new List<MusicSong> { song });
            return playlist;
        }


        [Fact]
        public void AlarmSwitchesToTheAlarmPlaylistAndCancelBringsTheLevelMusicBack()
        {
            LoadLevel();
            Host.Run(5f);
            Assert.True(calm.isPlaying);
            // The expected volume traces 60 * (0.9 - 1) / 20 = -0.3 through 10^x, about 0.501.
            Assert.Equal(Mathf.Pow(10f, 60f * (0.9f - 1f) / 20f), calm.volume, 3);

            EventManager.FireEvent(new IntruderFoundAlarmEvent(this, Vector3.zero));
            // 4.5 s is allowed for the switch to finish before checking that only the alarm plays.
            Host.Run(4.5f);
            Assert.True(alarm.isPlaying);
            Assert.False(calm.isPlaying);

            EventManager.FireEvent(new CancelAlarmEvent(this, Vector3.zero));
            Host.Run(4.5f);
            Assert.True(calm.isPlaying);
            Assert.False(alarm.isPlaying);
        }

        [Fact]
        public void PlaylistChosenDuringTheAlarmPlaysWhenTheAlarmIsCancelled()
        {
            LoadLevel();
            EventManager.FireEvent(new IntruderFoundAlarmEvent(this, Vector3.zero));
            // Asking for the lift playlist during the alarm returns false and leaves the alarm
            // playing, yet the request is what plays once the alarm is cancelled.
            Assert.False(MusicManager.Instance.Trigger(2));
            Host.Run(4.5f);
            Assert.True(alarm.isPlaying);
            Assert.False(lift.isPlaying);

            EventManager.FireEvent(new CancelAlarmEvent(this, Vector3.zero));
            Host.Run(4.5f);
            Assert.True(lift.isPlaying);
            Assert.False(calm.isPlaying || alarm.isPlaying);
        }

        [Fact]
        public void MuteSilencesMusicAndSoundThroughTheLevelStartFadeUntilUnmuted()
        {
            LoadLevel();
            // Muted straight after loading, the 5 s run covers the level-start fade: the song's
            // volume and the listener's must both stay at 0 throughout.
            MusicManager.Instance.MuteSwitch();
            Host.Run(5f);
            Assert.Equal(0f, calm.volume);
            Assert.Equal(0f, AudioListener.volume);

            MusicManager.Instance.MuteSwitch();
            // One step after unmuting, both volumes are back: the song at about 0.501 and the
            // listener at 1.
            Host.Step();
            Assert.Equal(Mathf.Pow(10f, 60f * (0.9f - 1f) / 20f), calm.volume, 3);
            Assert.Equal(1f, AudioListener.volume);
        }

        [Fact]
        public void AudioManagerPlaysItsSongsInOrder()
        {
            var sources = new AudioSource[3];
            // The listener starts at 0.8 so the last assertion shows AudioManager leaves it
            // unchanged.
            AudioListener.volume = 0.8f;
            Host.RegisterScene(2, "Audio", () =>
            {
                var manager = new GameObject("Audio").AddComponent<AudioManager>();
                for (int i = 0; i < 3; i++)
                {
                    var song = ScriptableObject.CreateInstance<Song>();
                    song.audioSource = sources[i] = manager.gameObject.AddComponent<AudioSource>();
                    // 1000 samples at 1000 Hz give 1 s songs, short enough for the manager to move
                    // through all three while the test steps.
                    song.audioSource.clip = AudioClip.Create("song" + i, 1000, 1, 1000, false);
                    song.volume = 0.5f;
                    manager.songs.Add(song);
                }
            });
            Host.LoadScene(2);
            var playing = new List<int>();
            for (int frame = 0; frame < 150; frame++)
            {
                Host.Step();
                // FindIndex gives the first playing source, or -1 when none plays; only changes
                // are recorded, so a song heard over many frames counts once and the list shows
                // the order.
                int now = Array.FindIndex(sources, s => s.isPlaying);
                if (now >= 0 && (playing.Count == 0 || playing[playing.Count - 1] != now))
                    playing.Add(now);
            }
            Assert.Equal(new[] { 0, 1, 2 }, playing);
            // The last song is expected at 0.9 volume, although each Song asks for 0.5.
            Assert.Equal(0.9f, sources[2].volume, 3);
            Assert.Equal(0.8f, AudioListener.volume);
        }

        [Fact]
        public void PlayQueueStoppedMidCrossfadeSilencesBothSongs()
        {
            // The queue is built with new rather than added to an object, so the test calls
            // UpdateQueue itself after letting time pass.
            var queue = new PlayQueue(2);
            var owner = new GameObject("Audio");
            for (int i = 0; i < 2; i++)
            {
                var song = ScriptableObject.CreateInstance<Song>();
                song.audioSource = owner.AddComponent<AudioSource>();
                song.audioSource.clip = AudioClip.Create("song" + i, 1000, 1, 1000, false);
                song.crossfade = 0.5f;
                queue.AddSong(song);
            }
            queue.Play();
            // 0.7 s into a 1 s first song with a 0.5 s crossfade, the second song has started, so
            // both are sounding when Stop is called.
            Host.Run(0.7f);
            queue.UpdateQueue();
            Assert.True(queue.songs[1].audioSource.isPlaying);

            queue.Stop();
            Assert.False(queue.songs[0].audioSource.isPlaying || queue.songs[1].audioSource.isPlaying);
        }

        [Fact]
        public void RoomTimeReachesAnalyticsWithItsParameters()
        {
            LoadLevel(() =>
            {
                // The room spans x 2 to 4 and the 0.5 m wide body moves from 0 at 2 m/s: it enters
                // at about 0.875 s and leaves at about 2.125 s, roughly 1.25 s inside, within the
                // asserted 1.0 to 1.5.
                var room = new GameObject("Room").AddComponent<AnalyticsPortalTrigger>();
                room.transform.position = new Vector3(3f, 0f, 0f);
                room.RoomID = "Hall";
                room.Helper = room.gameObject.AddComponent<TriggerHelper>();
                var box = room.gameObject.AddComponent<BoxCollider>();
                box.size = new Vector3(2f, 2f, 2f);
                box.isTrigger = true;
                var sellerio = new GameObject("Sellerio");
                sellerio.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1f, 0.5f);
                var body = sellerio.AddComponent<Rigidbody>();
                body.useGravity = false;
                body.velocity = new Vector3(2f, 0f, 0f);
            });
            Host.Run(4f);

            // Last takes the newest Room_Solved entry recorded in UnityAnalytics.Events.
            var room = UnityAnalytics.Events.Last(e => e.Key == "Room_Solved").Value;
            // The level number is reported as the string "1".
            Assert.Equal("1", room["Level"]);
            Assert.Equal("Hall", room["Room_Name"]);
            Assert.InRange((float)room["Time_S"], 1.0f, 1.5f);
        }

        [Fact]
        public void AchievementReachedMarksTheAchievementEarned()
        {
            LoadLevel();
            var place = new GameObject("Place").AddComponent<AchievementReachedPlace>();
            place.AchievementType = AchievementType.TheGreatEscape;
            Assert.False(GameState.GetAchievement(AchievementType.TheGreatEscape).IsEarned);

            // Triggering the place earns only its own achievement; the unrelated one stays
            // unearned.
            place.Trigger(1);
            Assert.True(GameState.GetAchievement(AchievementType.TheGreatEscape).IsEarned);
            Assert.False(GameState.GetAchievement(AchievementType.AFriendInNeed).IsEarned);
        }

        [Fact]
        public void SignInFailsAndShowsTheSignInPanelAgain()
        {
            SignInHandler handler = null;
            LoadLevel(() =>
            {
                handler = new GameObject("SignIn").AddComponent<SignInHandler>();
                handler.PropagandaScreen = new GameObject("Propaganda");
                handler.PanelSignIn = new GameObject("PanelSignIn");
                handler.PanelGamertag = new GameObject("PanelGamertag");
                handler.GamertagText = handler.PanelGamertag.AddComponent<Text>();
            });
            // Sign-in is expected to fail: the sign-in panel and the other screen show again, the
            // gamertag panel is hidden with its loading text, and auto-login is switched off.
            handler.SignInToRemotePlatformServices();

            Assert.True(handler.PanelSignIn.activeSelf);
            Assert.True(handler.PropagandaScreen.activeSelf);
            Assert.False(handler.PanelGamertag.activeSelf);
            Assert.Equal("Loading profile...", handler.GamertagText.text);
            Assert.False(GameState.AutoLogin);
        }

        [Fact]
        public void FinishingALevelUpdatesTheLiveTile()
        {
            LoadLevel();
            Host.Run(1f);
            // After 1 s in the level, two Woblings are collected and the exit event is fired; the
            // tile's back must then count 1 of 8 levels and 2 of 19 Woblings.
            CurrentLevelState.Instance.SetCollected("Wobling1");
            CurrentLevelState.Instance.SetCollected("Wobling2");
            EventManager.FireEvent(new ExitEnteredEvent(this, null));

            // The first active tile is cast to FlipTileData to read its back side.
            var tile = (FlipTileData)ShellTile.ActiveTiles.First().Data;
            Assert.Equal("Sellerio", tile.BackTitle);
            Assert.Equal("Levels 1/8\nWoblings 2/19", tile.BackContent);
        }
    }
}
