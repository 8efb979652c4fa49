/*
 * Kinds of in-game menu; GameOver is zero, so it is the default.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Assets.Scripts.Events
{
    public enum MenuInGameType
    {
        GameOver,
        InGamemenu,
        DemoFinished,
        ShowAds,
        Options
    }
}
