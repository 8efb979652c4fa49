/*
 * Swaps the push for a dissolve. Each Sellerio inside the steam is stopped, captured, shifted to
 * the given colour over 3 s and has its death requested with a 5 s delay, and other bodies are
 * left alone. sellerioKill must exist here, since it is called without a null check.
 */
using UnityEngine;

namespace Assets.Scripts.Game.SteamVent
{
	public class SteamVentTimedDissolve : SteamVentTimed
	{
		protected override void ApplySteamEffect()
		{
			for (var i = 0; i < this._collisions.Count; i++)
			{
				if (this._collisions[i] == null) continue;

				var sellerio = this._collisions[i].GetComponent<Sellerio>();
				if (sellerio == null) continue;
				sellerio.Movement.Stop();
				sellerio.Capture(false); // Fake capture
				sellerio.ChangeColor(new Color(73/255f, 1.0f, 58/255f), 3f);

				this.sellerioKill.KillSellerio(5f);
			}
		}
	}
}
