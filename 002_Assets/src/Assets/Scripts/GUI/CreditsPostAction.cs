/*
 * What follows the credits; Disappear is zero, so it is the default.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GUI
{
    public enum CreditsPostAction
    {
        Disappear,
        ReturnToMainMenu
    }
}
