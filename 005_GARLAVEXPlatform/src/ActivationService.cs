/*
 * Turns the web service's registration status into an ActivateStatus, and reports any exception
 * while reaching the service as a connection failure after logging it.
 */
using System;

using GARLAVEX.Platform.com.beldavex.www;

namespace GARLAVEX.Platform
{
	/// <summary>
	/// The default activation service: asks the connector-hub web service to activate a license
	/// key for this machine.
	/// </summary>
	public class ActivationService : IActivationService
	{
		public ActivationService()
		{
		}

		public ActivateStatus Activate(string product, Guid machineId, string licenseKey)
		{
			ConnectorRegStatus regStatus;
			try
			{
				Services serv = new Services();
				// The machine id is sent in the Guid's default hyphenated text form.
				regStatus = serv.ConnectorActivate(product, machineId.ToString(), licenseKey);
			}
			catch (Exception e)
			{
				Logger.LogError(Logger.Logs.License, "ActivationService.Activate", "Unable to reach the activation service", this, e);
				return ActivateStatus.connectionFailure;
			}

			switch (regStatus)
			{
				case ConnectorRegStatus.Success:
					return ActivateStatus.success;
				case ConnectorRegStatus.AlreadyInUse:
					return ActivateStatus.licenseKeyInUse;
				case ConnectorRegStatus.LicenseNotFound:
					return ActivateStatus.licenseKeyNotFound;
				// Any other status from the service becomes a general activation failure.
				default:
					return ActivateStatus.activationFailure;
			}
		}
	}
}
