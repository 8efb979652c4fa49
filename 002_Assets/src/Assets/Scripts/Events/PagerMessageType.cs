/*
 * Categories of pager message; appending new members after Countdown leaves the numeric values of
 * existing ones unchanged.
 */
using System.CodeDom;
using UnityEngine;
using UnityEngine.Assertions;

namespace Assets.Scripts.Events
{
    public enum PagerMessageType
    {
        ObjectiveUpdate,
        GameSaved,
        WoblingSaved,
        PuzzleSolved,
        EnemyDestroyed,
        Other,
        Countdown
    }
}
