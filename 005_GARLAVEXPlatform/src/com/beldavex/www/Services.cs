/*
 * SOAP client proxy for a remote connector service, built on SoapHttpClientProtocol, plus the two
 * XML-serialized classes it sends. Each operation comes as a blocking call and a Begin/End pair.
 * Every form passes its parameters, in declared order, as an object array under the operation's
 * name. The typed result is read from the first element of the returned array. The constructor
 * sets a default endpoint, which callers may replace through Url before calling; CRegConnector and
 * CRegProduct are plain public-field classes serialized in the service's XML namespace.
 */
namespace GARLAVEX.Platform.com.beldavex.www {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ServicesSoap", Namespace="http://www.connectorhub.example/Services")]
    public class Services : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <remarks/>
        public Services() {
            // Fixed default endpoint; assigning Url afterward redirects every later call made on
            // this instance.
            this.Url = "https://www.connectorhub.example/services.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.connectorhub.example/Services/ConnectorVersion", RequestNamespace="http://www.connectorhub.example/Services", ResponseNamespace="http://www.connectorhub.example/Services", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConnectorVersion() {
            // Invoke looks up this proxy method by the name given, so the string must stay equal
            // to the method name. The empty array is passed because the operation takes no
            // parameters.
            object[] results = this.Invoke("ConnectorVersion", new object[0]);
            // The service's single return value arrives as element 0. A SOAP fault surfaces as an
            // exception from Invoke, before this cast runs.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginConnectorVersion(System.AsyncCallback callback, object asyncState) {
            // Sends the same request without blocking. The callback, if given, runs on completion,
            // and asyncState comes back through the IAsyncResult.
            return this.BeginInvoke("ConnectorVersion", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public string EndConnectorVersion(System.IAsyncResult asyncResult) {
            // EndInvoke waits for the call begun by the matching Begin method and rethrows any
            // failure it hit.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.connectorhub.example/Services/ConnectorAccessed", RequestNamespace="http://www.connectorhub.example/Services", ResponseNamespace="http://www.connectorhub.example/Services", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ConnectorAccessed(string Channel, string Type) {
            // The array order must follow this method's parameter order, which is the order the
            // request elements are written in.
            object[] results = this.Invoke("ConnectorAccessed", new object[] {
                        Channel,
                        Type});
            // The reply's boolean comes back boxed in element 0 and is unboxed here.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginConnectorAccessed(string Channel, string Type, System.AsyncCallback callback, object asyncState) {
            // Same arguments in the same order as the blocking call; only the completion handling
            // differs.
            return this.BeginInvoke("ConnectorAccessed", new object[] {
                        Channel,
                        Type}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndConnectorAccessed(System.IAsyncResult asyncResult) {
            // Pass the IAsyncResult from BeginConnectorAccessed; a result from another operation
            // does not match this method's reply.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.connectorhub.example/Services/ConnectorActivate", RequestNamespace="http://www.connectorhub.example/Services", ResponseNamespace="http://www.connectorhub.example/Services", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ConnectorRegStatus ConnectorActivate(string Channel, string MachineNum, string LicenseNum) {
            // The three strings are sent as separate elements, in parameter order.
            object[] results = this.Invoke("ConnectorActivate", new object[] {
                        Channel,
                        MachineNum,
                        LicenseNum});
            // The reply is read into a ConnectorRegStatus and cast back from object.
            return ((ConnectorRegStatus)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginConnectorActivate(string Channel, string MachineNum, string LicenseNum, System.AsyncCallback callback, object asyncState) {
            // Asynchronous form of ConnectorActivate with the same three arguments.
            return this.BeginInvoke("ConnectorActivate", new object[] {
                        Channel,
                        MachineNum,
                        LicenseNum}, callback, asyncState);
        }
        
        /// <remarks/>
        public ConnectorRegStatus EndConnectorActivate(System.IAsyncResult asyncResult) {
            // Waits for completion and returns the deserialized ConnectorRegStatus.
            object[] results = this.EndInvoke(asyncResult);
            return ((ConnectorRegStatus)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.connectorhub.example/Services/ConnectorRegister", RequestNamespace="http://www.connectorhub.example/Services", ResponseNamespace="http://www.connectorhub.example/Services", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ConnectorRegister(string LicenseNum, CRegConnector RegConnector) {
            // The CRegConnector object is serialized with its public fields as child elements, in
            // declaration order, in the service namespace.
            object[] results = this.Invoke("ConnectorRegister", new object[] {
                        LicenseNum,
                        RegConnector});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginConnectorRegister(string LicenseNum, CRegConnector RegConnector, System.AsyncCallback callback, object asyncState) {
            // Same two arguments as ConnectorRegister, started without blocking.
            return this.BeginInvoke("ConnectorRegister", new object[] {
                        LicenseNum,
                        RegConnector}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndConnectorRegister(System.IAsyncResult asyncResult) {
            // The boolean reply of the matching Begin call comes back in element 0.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.connectorhub.example/Services/RegisterProduct", RequestNamespace="http://www.connectorhub.example/Services", ResponseNamespace="http://www.connectorhub.example/Services", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool RegisterProduct(CRegProduct RegProduct) {
            // A single CRegProduct is sent, its public fields written as elements just as in
            // ConnectorRegister.
            object[] results = this.Invoke("RegisterProduct", new object[] {
                        RegProduct});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRegisterProduct(CRegProduct RegProduct, System.AsyncCallback callback, object asyncState) {
            // Asynchronous form of RegisterProduct.
            return this.BeginInvoke("RegisterProduct", new object[] {
                        RegProduct}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndRegisterProduct(System.IAsyncResult asyncResult) {
            // Waits for the matching BeginRegisterProduct call and returns its boolean reply.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.connectorhub.example/Services")]
    public class CRegConnector {
        
        /// <remarks/>
        public string FirstName;
        
        /// <remarks/>
        public string LastName;
        
        /// <remarks/>
        public string Email;
        
        /// <remarks/>
        public string Phone1;
        
        /// <remarks/>
        public string Phone2;
        
        /// <remarks/>
        public string Fax;
        
        /// <remarks/>
        public string Company;
        
        /// <remarks/>
        public string Industry;
        
        /// <remarks/>
        public string Address1;
        
        /// <remarks/>
        public string Address2;
        
        /// <remarks/>
        public string City;
        
        /// <remarks/>
        public string Zip;
        
        /// <remarks/>
        public string State;
        
        /// <remarks/>
        public string Country;
        
        /// <remarks/>
        public string Version;
        
        /// <remarks/>
        public string ContactInfo;
        
        /// <remarks/>
        public string NumEmployees;
        
        /// <remarks/>
        public string YearlyRevenue;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.connectorhub.example/Services")]
    public class CRegProduct {
        
        /// <remarks/>
        public string Type;
        
        /// <remarks/>
        public string FirstName;
        
        /// <remarks/>
        public string LastName;
        
        /// <remarks/>
        public string Email;
        
        /// <remarks/>
        public string Phone;
        
        /// <remarks/>
        public string Company;
        
        /// <remarks/>
        public string Industry;
        
        /// <remarks/>
        public string Address1;
        
        /// <remarks/>
        public string Address2;
        
        /// <remarks/>
        public string City;
        
        /// <remarks/>
        public string Zip;
        
        /// <remarks/>
        public string State;
        
        /// <remarks/>
        public string Country;
    }
}
