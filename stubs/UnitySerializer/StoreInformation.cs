// Stand-in for Unity Serializer's StoreInformation (the Unity Serializer plug-in is not available): marks a GameObject
// whose active state, transform and components' marked fields a saved level stores.
using UnityEngine;

public class StoreInformation : MonoBehaviour
{
}
