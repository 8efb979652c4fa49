/*
 * Declares an empty singleton type that adds no members of its own.
 */
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class GameCenterServicesManager : Singleton<GameCenterServicesManager>
    {
    }
}
