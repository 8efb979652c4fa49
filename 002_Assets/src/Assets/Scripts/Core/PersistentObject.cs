/*
 * Keeps this singleton's game object alive across scene loads, starting from Start.
 */
using UnityEngine;
public class PersistentObject : Singleton<PersistentObject>
{
    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }
}
