/*
 * Gives the box a random impulse of 0.15 to 0.3 along +x and the same amount along -z when a
 * driller hits it, and plays its sound on any collision unless it is already playing.
 */
using System;

using UnityEngine;

public class FallBox : CollisionControlBox
{
    public AudioSource FallBoxAudio;

    public override void DrillerCrashed(Vector3 point)
    {
        float forceValue = UnityEngine.Random.Range(0.15f, 0.3f);
        Vector3 forceDirection = new Vector3(forceValue, 0, -forceValue);
        CachedRigidbody.AddForce(forceDirection, ForceMode.Impulse);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (FallBoxAudio != null && !FallBoxAudio.isPlaying)
        {
            FallBoxAudio.Play();
        }
    }
}
