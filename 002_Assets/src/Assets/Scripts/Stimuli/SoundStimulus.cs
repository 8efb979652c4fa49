/*
 * Stimulus type with no added members, picked up by SoundSensor subject to the sensing level.
 */
using UnityEngine;

public class SoundStimulus : Stimulus
{
}
