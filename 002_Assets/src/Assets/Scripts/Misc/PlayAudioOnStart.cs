using UnityEngine;

public class PlayAudioOnStart : GameBaseBehaviour {
    private void Start() {
        // Starts every AudioSource on this object once, in component order.
        AudioSource[] audios = GetComponents<AudioSource>();
        for (int i = 0; i < audios.Length; ++i)   // loop over each AudioSource, and play it
            audios[i].Play();
    }
}
