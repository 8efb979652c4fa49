/*
 * Plays an audio source, but with the ChatterColleague flag it first scans every AudioSource in
 * the scene and stays silent if another one is already playing the same clip.
 */
using UnityEngine;

namespace Solvino.Extensions
{
    public static class AudioSourceExtensions
    {
        public static void Play(this AudioSource source, PlayAudioFlags flags)
        {
            if ((flags & PlayAudioFlags.ChatterColleague) != 0 && source.clip != null)
            {
                foreach (AudioSource other in Object.FindObjectsOfType(typeof(AudioSource)))
                {
                    if (other != source && other.clip == source.clip && other.isPlaying)
                        return;
                }
            }
            source.Play();
        }
    }
}
