/*
 * Declares no members and adds no behavior beyond GameBaseBehaviour; its presence on an object is
 * all it contributes.
 */
using UnityEngine;

public class SlipperySurface : GameBaseBehaviour
{
}
