/*
 * Holds the data for one music track that AudioManager and PlayQueue share: settings such as the
 * source, loop flag, crossfade length and volume, plus playback state the queue writes as it
 * plays. Both init and the AudioSource constructor apply the same defaults and pick a random
 * label.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class Song : ScriptableObject {
    public AudioSource audioSource;

    /// <summary>
    /// Read by AudioManager.FilterSongs: when any song has it set, only such songs are scheduled.
    /// </summary>
    public bool loop;
    public bool crossfading;
    /// <summary>
    /// Seconds before the clip's end at which PlayQueue starts the fade-out.
    /// </summary>
    public float crossfade;
    /// <summary>
    /// Fraction played, from 0 to 1.
    /// </summary>
    public float progress;
    public float volume;
    public string name1;
    /// <summary>
    /// AudioSettings.dspTime when playback began, and -1 after PlayQueue.Stop.
    /// </summary>
    public double timeStart;

    private List<string> names = new List<string>() {
        "Erlene",
        "Temeka",
        "Brandy",
        "Tiera",
        "Roselle",
        "Meri",
        "Tad",
        "Hildegard",
        "Dierdre",
        "Ocie",
        "Vikki",
        "Shawanda",
        "Trula",
        "Teodoro",
        "Henrietta",
        "Lizette",
        "Marcelene",
        "Elias",
        "Oralee",
        "Marilyn",
        "Glenn",
        "Arnetta",
        "Necole",
        "Mitchel",
        "Sherryl",
        "Cherlyn",
        "Ladonna",
        "Melissia",
        "Marcela",
        "Arlie",
        "Sarina",
        "Adria",
        "Lilli",
        "Lizzette",
        "Towanda",
        "Jessi",
        "Amparo",
        "Piper",
        "Fermin",
        "Tennille",
        "Anamaria",
        "Sunday",
        "Minh",
        "Danita",
        "Ricarda",
        "Nina",
        "Ed",
        "Magan",
        "Kenton",
        "Tory"

    };

    public Song() {

    }

    public Song(AudioSource audioSource) {
        this.audioSource = audioSource;
        loop = false;
        crossfade = 0;
        progress = 0;
        volume = 0.2f;

        System.Random random = new System.Random();
        int pos = random.Next(names.Count);
        name1 = names[pos];
    }

    /// <summary>
    /// Sets no loop, no crossfade, zero progress and volume 0.2, and picks name1 from the names
    /// list with a freshly created Random.
    /// </summary>
    public void init(AudioSource audioSource) {
        this.audioSource = audioSource;
        loop = false;
        crossfade = 0;
        progress = 0;
        volume = 0.2f;

        System.Random random = new System.Random();
        int pos = random.Next(names.Count);
        name1 = names[pos];
    }
}
