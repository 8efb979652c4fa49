/*
 * Tells whether a component counts as being deserialized, which is true only while
 * LevelSerializer.IsDeserializing holds and the object has StoreInformation.
 */
using UnityEngine;

public static class MonoBehaviourExtensions
{
    public static bool IsBeingDeserialized(this MonoBehaviour obj)
    {
        return LevelSerializer.IsDeserializing && obj.GetComponent<StoreInformation>() != null;
    }
}
