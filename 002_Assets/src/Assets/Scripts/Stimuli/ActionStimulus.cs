/*
 * Stimulus type with no members of its own, detected by ActionSensor without any level check.
 */
using UnityEngine;

public class ActionStimulus : Stimulus
{
}
