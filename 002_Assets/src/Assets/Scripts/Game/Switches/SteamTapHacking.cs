/*
 * Adds no members, so it behaves exactly like PushButtonHacking.
 */
using UnityEngine;

public class SteamTapHacking : PushButtonHacking {
}
