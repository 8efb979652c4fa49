using UnityEngine;
using UnityEngine.Events;
using System;

namespace ProCore.Decals
{
	public enum DecalView
	{
		/// <summary>
		/// Organizational is the value an unset DecalView field holds.
		/// </summary>
		Organizational,
		Atlas
	}

	/// <summary>
	/// Decal placement mode.
	/// </summary>
	public enum Placement
	{
		/// <summary>
		/// Fixed is the value an unset Placement field holds.
		/// </summary>
		Fixed,
		Random
	}
}
