/*
 * Stimulus type with no added members, picked up by SightSensor when its level passes.
 */
using UnityEngine;

public class SightStimulus : Stimulus
{
}
