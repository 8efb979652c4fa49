/*
 * Plays background music from a list of Song assets through a PlayQueue. Awake restores the mute
 * state, filters the playable songs and sizes the queue, and Start appends one batch, in order or
 * shuffled, then starts playback. Update polls the queue on the audio DSP clock; with loop set it
 * appends another batch when the queue reaches its last entry, then trims old entries. Mute saves
 * the listener and music levels so Unmute can restore them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class AudioManager : GameBaseBehaviour {
    [SerializeThis]
    public bool IsMuted;
    /// <summary>
    /// When set, a new batch is scheduled each time the queue reaches its final song; otherwise
    /// playback ends after one pass.
    /// </summary>
    public bool loop;

    public List<Song> songs = new List<Song>();
    /// <summary>
    /// Rebuilt on every scheduling pass, so edits to songs take effect with the next batch.
    /// </summary>
    private List<Song> songs_Filtered = new List<Song>();

    public bool shuffle;

    /// <summary>
    /// Minimum DSP-clock seconds between queue updates in Update.
    /// </summary>
    private double refresh_Time = 0.1;
    private double refresh_Progress = 0.2f;
    private double last_refresh;

    private System.Random rand;

    /// <summary>
    /// The pre-mute listener volume and music level are serialized so a restored muted game can
    /// still unmute to them.
    /// </summary>
    [SerializeThis]
    private float _oldSfx;
    [SerializeThis]
    private int _oldMusic;

    /// <summary>
    /// Current levels are captured before being zeroed so Unmute can put them back.
    /// </summary>
    public void Mute() {
        IsMuted = true;

        _oldMusic = GameState.MusicVolume;
        _oldSfx = AudioListener.volume;

        AudioListener.volume = 0;
        SetVolumeLevel(0);
    }

    public void Unmute() {
        IsMuted = false;

        AudioListener.volume = _oldSfx;
        SetVolumeLevel(_oldMusic);
    }

    public void MuteSwitch() {
        if (IsMuted)
            Unmute();
        else
            Mute();
    }

    /// <summary>
    /// Converts a 0–100 level to the 0–1 Song.volume; for example, 80 gives 0.8. PlayQueue applies
    /// it to the AudioSource on its next play call, or on an update outside a crossfade.
    /// </summary>
    public void SetVolumeLevel(int volume) {
        foreach (Song song in songs) {
            if (song == null)
                continue;

            song.volume = volume / 100.0f;
        }
    }

    private PlayQueue playQueue;

    private void Awake() {
        // The saved levels are seeded first so the Unmute branch restores the current levels
        // instead of zero defaults.
        _oldSfx = AudioListener.volume;
        _oldMusic = GameState.MusicVolume;
        if (IsMuted)
            Mute();
        else
            Unmute();

        AudioQueueLogSettings.Log_ClipScheduling = true;
        AudioQueueLogSettings.Log_ClipScheduling_Detail = false;

        rand = new System.Random();
        //filter songs
        songs_Filtered = FilterSongs();

        // Queue capacity for CleanQueue is derived from this count.
        playQueue = new PlayQueue(songs_Filtered.Count);

        if (AudioQueueLogSettings.Log_ClipScheduling) {
            if (Debug.isDebugBuild)
                Debug.Log("AudioManager:  - Logging " + songs_Filtered.Count + " Audio sources,  - Loop: " + loop + "  - Shuffle: " + shuffle + "\n");
            Log_Songs();
        }
    }

    private void Start() {
        // The queue must be filled before Play, because Play on an empty queue does nothing.
        scheduleClips(shuffle);
        playQueue.Play();
    }

    public int pom;

    private void Update() {
        // Measured with AudioSettings.dspTime, the audio clock; with refresh_Time at 0.1, the
        // queue is updated at most about ten times a second.
        double time_elapsed = AudioSettings.dspTime - last_refresh;

        if (time_elapsed > refresh_Time) {
            pom++;
            last_refresh = AudioSettings.dspTime;

            //update progress
            
            playQueue.UpdateQueue();

            if (loop) {
                // Appending while the final song still plays gives the queue a successor to
                // crossfade into. CleanQueue then drops played entries beyond its capacity.
                if (playQueue.lastSongPlaying) {
                    scheduleClips(shuffle);
                    playQueue.CleanQueue();
                }
            }
        }
    }

    /// <summary>
    /// Refilters, builds an index order, appends those songs to the queue and records the end of
    /// the batch as a progress reset point.
    /// </summary>
    private void scheduleClips(bool shuffle) {
        songs_Filtered = FilterSongs();

        List<int> schedule = new List<int>();

        double nextTime = AudioSettings.dspTime;
        float crossfadeTime = 0;

        if (shuffle)
            schedule = shuffleList(songs_Filtered.Count);
        else {
            for (int i = 0; i < songs_Filtered.Count; i++)
                schedule.Add(i);
        }

        if (AudioQueueLogSettings.Log_ClipScheduling) {
            if (Debug.isDebugBuild)
                Debug.Log("\n\n");
            if (Debug.isDebugBuild)
                Debug.Log("Scheduling " + schedule.Count + " songs.\n");
        }

        for (int song_i = 0; song_i < schedule.Count; song_i++) {
            Song song = songs_Filtered[schedule[song_i]];
            
            playQueue.AddSong(song);

            if (AudioQueueLogSettings.Log_ClipScheduling_Detail) {
                if (Debug.isDebugBuild) {
                    Debug.Log("    - " + song.audioSource.clip.name + ", added to the Play Queue.\n");
                }
            }
        }

        //nemame zatím jistotu, že se progresy budou resetovat
        playQueue.ResetProgressAfterThis();
        // The new reset point equals the queue length after this batch, which is the index of the
        // next batch's first song; here it is read only for logging.
        int resetPoint = playQueue.progressResetPoints[playQueue.progressResetPoints.Count - 1];

        //Debug
        if (AudioQueueLogSettings.Log_ClipScheduling_Detail) {
            string order = string.Empty;
            for (int i = 0; i < schedule.Count; i++)
                order += i + "-" + schedule[i] + "   ";

            if (Debug.isDebugBuild)
                Debug.Log("Schedule: " + order + "\n");
            if (Debug.isDebugBuild)
                Debug.Log("Progress will reset at time " + resetPoint + " sec.\n");
        }
    }

    /// <summary>
    /// Draws without replacement: each step takes a random remaining index and removes it, giving a
    /// permutation of 0..count-1. For count 3, that might be 2, 0, 1.
    /// </summary>
    private List<int> shuffleList(int count) {
        System.Random rand = new System.Random();
        List<int> tempList = new List<int>();
        List<int> shuffled = new List<int>();

        for (int i = 0; i < count; i++)
            tempList.Add(i);

        for (int i = 0; i < count; i++) {
            int pos = rand.Next(tempList.Count);
            shuffled.Add(tempList[pos]);
            tempList.RemoveAt(pos);
        }

        return shuffled;
    }

    /// <summary>
    /// Collects this object's AudioSource components that have a clip assigned.
    /// </summary>
    private List<AudioSource> getAudioSources() {
        List<AudioSource> retVal = new List<AudioSource>();
        Component[] tmpSources = this.gameObject.GetComponents(typeof(AudioSource)); //fetch all AudioSources composed in the same Gameobject

        foreach (var tmpSource in tmpSources) {
            AudioSource source = (AudioSource)tmpSource;
            if (source.clip != null)
                retVal.Add(source);
        }
        return retVal;
    }

    /// <summary>
    /// If any Song has loop set, only looping songs are kept, and null entries and songs whose
    /// source has no clip are dropped. Example: A looping, B not and C looping yields A and C; with
    /// none looping, every song with a clip remains.
    /// </summary>
    private List<Song> FilterSongs() {
        List<Song> songs_filtered = new List<Song>();

        bool anyWithLoop = false;

        foreach (var Song in songs) {
            if (Song == null)
                continue;

            if (Song.loop)
                anyWithLoop = true;
        }

        foreach (var Song in songs) {
            if (Song == null)
                continue;
            if (Song.audioSource.clip == null)
                continue;
            if (anyWithLoop && !Song.loop)
                continue;

            songs_filtered.Add(Song);
        }

        return songs_filtered;
    }

    /// <summary>
    /// In debug builds, lists each filtered song and also zeroes its progress.
    /// </summary>
    private void Log_Songs() {
        if (!Debug.isDebugBuild)
            return;

        for (int i = 0; i < songs_Filtered.Count; i++) {
            Song song = songs_Filtered[i];
            song.progress = 0;

            if (song.audioSource != null) {
                AudioSource audioSource = song.audioSource;

                if (audioSource.clip != null)
                    Debug.Log("    - " + i + ": Song: " + audioSource.clip.name + "\n");
                else
                    Debug.Log("    - audio source from song " + i + " has no clip.\n");
            }
            else
                Debug.Log("    - audio song " + i + " has no audio source.\n");
        }
    }

    /// <summary>
    /// Prints each filtered song's progress as a whole percentage, so 0.734 shows as 73.
    /// </summary>
    private void LogProgress() {
        if (!Debug.isDebugBuild)
            return;

        string progressDisplay = string.Empty;
        for (int i = 0; i < songs_Filtered.Count; i++) {
            AudioSource audioSource = songs_Filtered[i].audioSource;

            if (audioSource.clip != null) {
                int percentage = (int)(songs_Filtered[i].progress * 100);
                progressDisplay += " -" + audioSource.clip.name + ": " + percentage;
            }
        }

        Debug.Log("Progresses: " + progressDisplay + "\n");
    }
}
