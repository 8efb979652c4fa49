/*
 * When triggered, turns every listed bridge into a randomly built switching bridge and triggers
 * each one with state 2.
 */
using System;
using UnityEngine;

public class DamageBridges : Triggerable
{
	public Bridge[] Bridges;

	protected override bool DoTrigger(int triggerState, GameObject sender)
	{
		for (int i = 0; i < Bridges.Length; i++)
		{
			Bridge bridge = Bridges[i];
			bridge.Type = Bridge.BridgeType.Switching;
			bridge.BuildType = Bridge.BridgeBuildType.Random;
			bridge.Trigger(2);
		}
		return true;
	}
}
