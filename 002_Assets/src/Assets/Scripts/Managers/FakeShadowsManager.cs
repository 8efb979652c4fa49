/*
 * When the main camera actually renders with deferred lighting, Start destroys every object in
 * FakeShadows; otherwise it leaves them all in place.
 */
using UnityEngine;

public class FakeShadowsManager : GameBaseBehaviour {

    public GameObject[] FakeShadows; 

	// Use this for initialization
	void Start ()
    {

        if (Singleton<GameManager>.Instance.MainCamera.actualRenderingPath == RenderingPath.DeferredLighting)
        {
            // Unneeded 
            for (var i = 0; i < FakeShadows.Length; i++)
            {
                Destroy(FakeShadows[i]);
            }
        }
	}
}
