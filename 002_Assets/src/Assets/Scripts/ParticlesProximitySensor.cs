/*
 * Turns Particles on when a child of ObjectContainer comes within Distance, and off once no child
 * is inside. It stores each child's distance from the previous frame to detect crossings.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticlesProximitySensor : GameBaseBehaviour
{
	public GameObject Particles;
	public GameObject ObjectContainer;
	public float Distance=1.0f;

    List<float> _prevMagnitudes;
	Transform _containerTransform;

	protected override void Awake ()
	{
		base.Awake ();
        _containerTransform = ObjectContainer.transform;
        _prevMagnitudes = new List<float>();

	    for (var i = 0; i < _containerTransform.childCount; i++)
        {
            // Seeded at twice Distance so every child starts out far, and a child already inside
            // triggers on the first frame.
            _prevMagnitudes.Add(Distance*2f);
        }
	}

	protected void Update ()
    {
       
        for (var i = 0; i < _containerTransform.childCount; i++)
        {
            float magnitude = (CachedTransform.position - _containerTransform.GetChild(i).transform.position).magnitude;

            if (magnitude <= Distance && _prevMagnitudes[i] > Distance)
            {
                Particles.SetActive(true);
            }
            else if (magnitude >= Distance && _prevMagnitudes[i] < Distance)
            {
                _prevMagnitudes[i] = magnitude;
                // The leaving child's value is updated first, so the particles stay on only if
                // another child's recorded distance is still inside.
                Particles.SetActive(_prevMagnitudes.Exists(m => m < Distance));
            }

            _prevMagnitudes[i] = magnitude;
        }
	}
}
