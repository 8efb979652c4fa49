/*
 * Declares a sealed InterfaceWrapper specialisation for the IFocusable interface.
 */
using UnityEngine;

public sealed class Focusable : InterfaceWrapper<IFocusable>
{
}
