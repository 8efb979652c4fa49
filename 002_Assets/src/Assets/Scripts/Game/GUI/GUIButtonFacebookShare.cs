/*
 * A GUIButton subclass with no members of its own, so it behaves exactly as GUIButton.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Managers;
using UnityEngine;

public class GUIButtonFacebookShare : GUIButton
{
}
