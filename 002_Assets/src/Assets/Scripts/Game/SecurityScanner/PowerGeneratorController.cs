/*
 * Links one PowerGenerator to the SecurityScanner on the same object. When that generator raises
 * its enabled or disabled event, the scanner's Function is set to the configured value, and the
 * scanner's own Update applies the change. The handlers are registered in Start and removed in
 * OnDestroy.
 */
using UnityEngine;

namespace SecurityScannerScripts
{
	public class PowerGeneratorController : GameBaseBehaviour
	{
		public PowerGenerator Generator;

		// When power generator is enabled.
		public SecurityScanner.SecurityScannerFunction GeneratorEnabledFunction;

		// When power generator is disabled.
		public SecurityScanner.SecurityScannerFunction GeneratorDisabledFunction = SecurityScanner.SecurityScannerFunction.Flicker;

		protected SecurityScanner Scanner;

		protected override void Awake()
		{
			base.Awake();
			// A SecurityScanner is expected on this same GameObject, since the event handlers
			// write to it without a null check.
			this.Scanner = this.GetComponent<SecurityScanner>();
		}

		// Use this for initialization
		private void Start()
		{
			EventManager.Register<PowerGeneratorEnabled>(this.OnGeneratorEnabled);
			EventManager.Register<PowerGeneratorDisabled>(this.OnGeneratorDisabled);
		}

		// ReSharper disable once UnusedMember.Local
		private void OnDestroy()
		{
			EventManager.Unregister<PowerGeneratorEnabled>(this.OnGeneratorEnabled);
			EventManager.Unregister<PowerGeneratorDisabled>(this.OnGeneratorDisabled);
		}

		// ReSharper disable once UnusedMember.Local
		private void OnGeneratorEnabled(PowerGeneratorEnabled evt)
		{
			// The event handlers are global, so events from any other generator are filtered out
			// here.
			if (evt.Generator == this.Generator)
			{
				this.Scanner.Function = this.GeneratorEnabledFunction;
			}
		}

		// ReSharper disable once UnusedMember.Local
		private void OnGeneratorDisabled(PowerGeneratorDisabled evt)
		{
			if (evt.Generator == this.Generator)
			{
				this.Scanner.Function = this.GeneratorDisabledFunction;
			}
		}
	}
}
