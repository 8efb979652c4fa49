/*
 * Adds no members, so it behaves exactly like PushButton.
 */
using UnityEngine;

public class SteamTap : PushButton
{
}
