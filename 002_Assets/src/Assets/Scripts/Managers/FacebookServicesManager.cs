/*
 * Declares an empty singleton type that adds no members of its own.
 */
using UnityEngine;

public class FacebookServicesManager : Singleton<FacebookServicesManager>
{
}
