/*
 * Possible outcomes of registering a connector, bound to an XML type in a service namespace.
 */
namespace GARLAVEX.SBA.POSConnect.com.beldavex {

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.BeldaVex.com/Services")]
    public enum ConnectorRegStatus {
        
        Success,
        
        Failure,
        
        AlreadyInUse,
        
        LicenseNotFound,
    }
}
