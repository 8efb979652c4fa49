/*
 * A Driller that reacts to hitting a CollisionControlBox: it averages the contact points, hands
 * that point to the box's DrillerCrashed and plays a rail-hit sound from a pool of clones. Its
 * StopDrilling hides the base one, stopping the drill and destroying the clones.
 */
using UnityEngine;

public class DrillerShot3 : Driller
{
    public AudioSource RailHitAudio;

    /// <summary>
    /// Five clones of RailHitAudio let up to five rail-hit sounds overlap.
    /// </summary>
    private readonly AudioSource[] _sources = new AudioSource[5];

    private void Start()
    {
        if (RailHitAudio != null)
        {
            for (int i = 0; i < 5; i++)
            {
                _sources[i] = (AudioSource)Instantiate(RailHitAudio);
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        CollisionControlBox controlBox = collision.gameObject.GetComponent<CollisionControlBox>();
        if (controlBox != null)
        {
            Vector3 averagePoint = Vector3.zero;
            for (int i = 0; i < collision.contacts.Length; i++)
            {
                averagePoint += collision.contacts[i].point;
            }
            averagePoint /= collision.contacts.Length;

            controlBox.DrillerCrashed(averagePoint);

            if (RailHitAudio != null)
            {
                // Plays the first clone that is idle; if all five are busy, this hit makes no
                // sound.
                for (int i = 0; i < 5; i++)
                {
                    if (_sources[i] == null || _sources[i].isPlaying)
                    {
                        continue;
                    }
                    _sources[i].Play();
                    break;
                }
            }
        }
    }

    public new void StopDrilling()
    {
        base.StopDrilling();

        for (int i = 0; i < 5; i++)
        {
            if (_sources[i] != null)
            {
                Destroy(_sources[i].gameObject);
            }
        }
    }
}
