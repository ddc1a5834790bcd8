using System;
using System.Xml.Serialization;

using GARLAVEX.Platform.com.beldavex.www;

namespace GARLAVEX.Platform
{
  #region Type Enumerations
  
  namespace com.beldavex.www
  {
    /// <summary>
    /// The XML namespace must match the activation service contract for serialization.
    /// </summary>
    [XmlTypeAttribute(Namespace="http://www.BeldaVex.com/Services")]
    public enum ConnectorRegStatus
    {
      Success, Failure, AlreadyInUse, LicenseNotFound
    }
  }
  #endregion

  public interface IActivationService
  {
    ActivateStatus Activate(string product, Guid machineId, string licenseKey);
  }
  
  /// <summary>
  /// Numeric values are fixed by declaration order. Append new members at the end.
  /// </summary>
  public enum ActivateStatus
  {
    success,            // = 0 Successfully Activated
    connectionFailure,  // = 1 Couldn't connect to GARLAVEX WebServices
    activationFailure,  // = 2 Failed to Activate Connector
    licenseKeyNotFound, // = 3 License keys doesn't exist in the database
    licenseKeyInUse     // = 4 License key is being used by another machine
  }
}
