/*
 * Plays a growing list of Song entries one after another, timing each by AudioSettings.dspTime
 * from its timeStart. AudioManager appends batches with AddSong and ResetProgressAfterThis, calls
 * Play once, then calls UpdateQueue periodically. UpdateQueue tracks progress, crossfades into the
 * next entry near the end of the current one and advances currentSong. CleanQueue drops played
 * entries from the front. Each Song carries timing, volume and progress state that these methods
 * change.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class PlayQueue {
    public List<Song> songs;
    /// <summary>
    /// Index of the selected entry in songs, or -1 when none is selected.
    /// </summary>
    public int currentSong;

    /// <summary>
    /// Queue indices at which all progress values reset when playback reaches them; CleanQueue
    /// shifts them down as it removes entries.
    /// </summary>
    public List<int> progressResetPoints;

    /// <summary>
    /// Index threshold for CleanQueue; for example, 4 songs per batch gives 13.
    /// </summary>
    private int maxQueueSize;

    /// <summary>
    /// Recomputed by UpdateQueue, and true while the current entry is the last one in the queue.
    /// </summary>
    public bool lastSongPlaying;

    public PlayQueue(int songsCount) {
        songs = new List<Song>();
        currentSong = -1;

        progressResetPoints = new List<int>();

        maxQueueSize = songsCount * 3 + 1;
    }

    public void AddSong(Song song) {
        songs.Add(song);
    }

    /// <summary>
    /// Plays the selected entry again if there is one, otherwise starts entry 0, and does nothing
    /// on an empty queue. timeStart is stamped after the source starts, so later elapsed-time math
    /// measures from this moment.
    /// </summary>
    public void Play() {
        if (currentSong != -1) {
            Song song = songs[currentSong];
            song.progress = 0;
            AudioSource source = song.audioSource;

            Debug.Log("PlayQueue:  starting playing song " + currentSong + ": " + source.clip.name + "  - start time: " + song.timeStart + "\n");
            song.audioSource.volume = song.volume;
            source.Play();
            song.timeStart = AudioSettings.dspTime;
        }
        else if (songs.Count > 0) {
            currentSong = 0;

            Song song = songs[currentSong];
            AudioSource source = song.audioSource;

            Debug.Log("PlayQueue:  starting playing from the beginning: " + source.clip.name + "  - time: " + source.clip.length + "  - start time: " + song.timeStart + "\n");
            song.audioSource.volume = song.volume;
            source.Play();
            song.timeStart = AudioSettings.dspTime;
        }
    }

    public void Pause() {
        if (currentSong != -1) {
            Song song = songs[currentSong];
            AudioSource source = song.audioSource;
            source.Pause();
        }
    }

    /// <summary>
    /// Also stops the following entry, which may already be sounding during a crossfade, and sets
    /// every timeStart to -1.
    /// </summary>
    public void Stop() {
        if (currentSong != -1) {
            Song song = songs[currentSong];
            AudioSource source = song.audioSource;
            source.Stop();
            if (currentSong < songs.Count - 1)
                songs[currentSong + 1].audioSource.Stop();
        }

        currentSong = -1;

        foreach (Song song in songs) {
            song.timeStart = -1;
        }
    }

    /// <summary>
    /// Advances and starts the next entry at its saved volume; past the end it only deselects,
    /// leaving currentSong at -1.
    /// </summary>
    public void PlayNext() {
        if (currentSong < songs.Count - 1) {
            currentSong++;

            Song song = songs[currentSong];
            song.progress = 0;
            AudioSource source = song.audioSource;

            Debug.Log("PlayQueue:          playing next song: " + currentSong + ": " + source.clip.name + "  - length: " + source.clip.length + "\n");

            song.audioSource.volume = song.volume;
            source.Play();
            song.timeStart = AudioSettings.dspTime;
        }
        else {
            Debug.Log("PlayQueue: can't play next song, no songs to play\n");
            currentSong = -1;
        }
    }

    /// <summary>
    /// Works like PlayNext in reverse; from entry 0 or -1 it deselects.
    /// </summary>
    public void PlayPrevious() {
        if (currentSong > 0) {
            currentSong--;

            Song song = songs[currentSong];
            song.progress = 0;
            AudioSource source = song.audioSource;

            Debug.Log("PlayQueue:          playing previous song: " + currentSong + ": " + source.clip.name + "  - length: " + source.clip.length + "  - start time: " + song.timeStart + "\n");

            song.audioSource.volume = song.volume;
            source.Play();
            song.timeStart = AudioSettings.dspTime;
        }
        else {
            Debug.Log("PlayQueue: can't play previous song, no songs to play\n");
            currentSong = -1;
        }
    }

    /// <summary>
    /// Elapsed time is dspTime minus timeStart, and remaining time is the clip length minus that.
    /// Within the last crossfade seconds the fade runs; otherwise the source is held at the song's
    /// volume. Example: a 120 s clip with crossfade 5 starts fading after 115 s.
    /// </summary>
    public void UpdateQueue() {
        if (currentSong != -1) {
            Song song = songs[currentSong];
            double time = AudioSettings.dspTime;
            float timeElapsed = (float)(time - song.timeStart);

            double timeDifference = song.audioSource.clip.length - timeElapsed;

            //Update progress
            song.progress = Progress(song);

            if (currentSong == songs.Count - 1)
                lastSongPlaying = true;
            else
                lastSongPlaying = false;

            if (timeDifference <= song.crossfade)
                Crossfade();
            else {
                song.audioSource.volume = song.volume;
            }

            // Once remaining time reaches zero, the entry is marked complete.
            if (timeDifference <= 0) {
                if (AudioQueueLogSettings.Log_FadeIn_FadeOut) {
                    Debug.Log("Song " + song.audioSource.clip.name + " ended.\n");
                }

                song.progress = 1;
                song.crossfading = false;

                // Reset points hold the index of a batch's first entry, so checking currentSong +
                // 1 resets progress on moving into a new batch.
                if (ShouldResetProgressAt(currentSong + 1)) {
                    ResetProgress_All();
                    if (AudioQueueLogSettings.Log_FadeIn_FadeOut) {
                        Debug.Log("Resetting porgress of all songs to 0%.\n");
                    }
                }

                //play next
                if (!lastSongPlaying) {
                    // If the crossfade already started the next entry, only the index moves on so
                    // the entry is not restarted; otherwise PlayNext starts it. At the end of the
                    // queue nothing advances.
                    if (!songs[currentSong + 1].audioSource.isPlaying)
                        PlayNext();
                    else {
                        currentSong++; //jsme v krossfadu
                        if (AudioQueueLogSettings.Log_FadeIn_FadeOut) {
                            Debug.Log("******************\n");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fades out the current entry. If a next entry with a clip exists, it is either started
    /// silently or, once it is playing, faded in over the current song's crossfade length.
    /// </summary>
    private void Crossfade() {
        Song song = songs[currentSong];
        FadeOut(song);

        //next init, in crossfade
        if (!lastSongPlaying) {
            Song nextSong = songs[currentSong + 1];

            if (nextSong.audioSource.clip != null) {

                if (!nextSong.audioSource.isPlaying) {
                    double time = AudioSettings.dspTime;
                    float timeElapsed = (float)(time - song.timeStart);

                    double timeDifference = song.audioSource.clip.length - timeElapsed;

                    //inicializujeme další jen v tom případě,že se jej vyplatí začít hrát.
                    if (nextSong.audioSource.clip.length >= timeDifference + 0.2f) {
                        // The next entry starts only if its clip outlasts the current one's
                        // remaining time by at least 0.2 s; with 3 s left, it needs a clip of at
                        // least 3.2 s.
                        nextSong.timeStart = AudioSettings.dspTime;
                        nextSong.audioSource.volume = 0;
                        nextSong.audioSource.Play();

                        if (AudioQueueLogSettings.Log_FadeIn_FadeOut) {
                            Debug.Log("    - crossfading into the next song: " + nextSong.audioSource.clip.name + "  - volume: " + nextSong.volume + ".\n");
                        }
                    }
                }
                else {
                    FadeIn(nextSong, song.crossfade);
                }
            }
        }
    }

    /// <summary>
    /// currCrossfade is the time already spent in the fade, so volume scales as
    /// remaining/crossfade. With volume 0.2, crossfade 5 and 2 s remaining, it gives 0.2 × (1 −
    /// 3/5) = 0.08.
    /// </summary>
    private void FadeOut(Song song) {
        double time = AudioSettings.dspTime;
        float timeElapsed = (float)(time - song.timeStart);

        double timeDifference = song.audioSource.clip.length - timeElapsed;

        float currCrossfade = song.crossfade - (song.audioSource.clip.length - timeElapsed);

        song.audioSource.volume = song.volume * (1 - (currCrossfade / song.crossfade));

        if (AudioQueueLogSettings.Log_FadeIn_FadeOut) {
            Debug.Log("FadeOut: " + song.audioSource.clip.name + "  - volume: " + song.audioSource.volume + "\n");
        }
    }
    /// <summary>
    /// Volume ramps linearly with the entry's own elapsed time over the given duration, so 2 s into
    /// a 5 s fade gives 40% of its volume. Progress is set here because UpdateQueue only computes
    /// it for the current entry.
    /// </summary>
    private void FadeIn(Song song, float time) {
        double absoluteTime = AudioSettings.dspTime;
        float timeElapsed = (float)(absoluteTime - song.timeStart);

        song.audioSource.volume = song.volume * (timeElapsed / time);
        song.progress = timeElapsed / song.audioSource.clip.length;

        if (AudioQueueLogSettings.Log_FadeIn_FadeOut) {
            Debug.Log("FadeIn: " + song.audioSource.clip.name + ": " + song.audioSource.volume + "\n");
        }
    }

    /// <summary>
    /// Returns the fraction of the clip played, snapped to 1 above 0.95 and 0 while the source is
    /// not playing; 60 s into a 120 s clip gives 0.5.
    /// </summary>
    private float Progress(Song song) {
        if (song.audioSource.isPlaying) {
            double time = AudioSettings.dspTime;
            float timeElapsed = (float)(time - song.timeStart);

            double timeDifference = song.audioSource.clip.length - timeElapsed;

            float progress = timeElapsed / song.audioSource.clip.length;

            if (progress > 0.95)
                progress = 1;

            return progress;
        }
        else
            return 0;
    }

    /// <summary>
    /// Removes entries from the front while currentSong is at or beyond maxQueueSize, at most 30
    /// per call, and decrements currentSong so it still names the same song. Example: capacity 13
    /// and currentSong 15 removes 3 and leaves it at 12.
    /// </summary>
    public void CleanQueue() {
        int removedItems = 0;
        int safetyCounter = 0;
        while (currentSong >= maxQueueSize && safetyCounter < 30) {
            songs.RemoveAt(0);
            removedItems++;
            safetyCounter++;
            currentSong--;
            if (AudioQueueLogSettings.Log_CleaningQueue) {
                Debug.Log("   - Removing song, current song: " + currentSong + "  max: " + maxQueueSize + ".\n");
            }
        }

        //shift each reset point
        for (int i = 0; i < progressResetPoints.Count; i++)
            progressResetPoints[i] -= removedItems;

        if (AudioQueueLogSettings.Log_CleaningQueue) {

            Debug.Log("Play Queue cleaned, " + removedItems + " items removed, " + songs.Count + " remaining.\n");
        }
    }

    /// <summary>
    /// Adds a reset point at any given index.
    /// </summary>
    public void ResetProgressAt(int point) {
        progressResetPoints.Add(point);
    }

    /// <summary>
    /// Marks the current queue length, the index of whatever is added next, as a reset point.
    /// </summary>
    public void ResetProgressAfterThis() {
        progressResetPoints.Add(songs.Count);
    }

    /// <summary>
    /// A linear search, so duplicate points act as one.
    /// </summary>
    public bool ShouldResetProgressAt(int index) {
        foreach (int point in progressResetPoints) {
            if (point == index)
                return true;
        }

        return false;
    }

    public void ResetProgress_All() {
        foreach (Song song in songs) {
            song.progress = 0;
        }
    }

    /// <summary>
    /// The caller must make sure an entry is selected, because with currentSong at -1 the list
    /// indexer throws.
    /// </summary>
    public Song Get_CurrentSong() {
        return songs[currentSong];
    }
}
