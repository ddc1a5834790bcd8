/*
 * SOAP client and message types for a remote service called through SoapHttpClientProtocol.
 * Central exposes seven operations, each with a blocking call plus a Begin/End pair for
 * asynchronous use, and all share one document-literal, wrapped binding in a single XML namespace.
 * The remaining classes are plain public-field types that XmlSerializer turns into the request and
 * response elements; each is tagged with the same namespace so its elements match what the service
 * expects. Operations return a result type from this file or a CTRL type.
 */
namespace GARLAVEX.Processes.CentralWebService {
    using System.Xml.Serialization;
    using System.Web.Services;
    using System.Diagnostics;
    
    
    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these proxy methods, and
    /// DesignerCategory("code") keeps design tools from opening the class in a designer view. The
    /// binding attribute gives the binding name and namespace that the operation attributes below
    /// refer to.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CentralSoap", Namespace="http://www.retail.example/CentralV6")]
    public class Central : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// Sets a fixed default endpoint; callers can assign Url afterwards to point the proxy at
        /// another server before calling any operation.
        /// </summary>
        public Central() {
            this.Url = "http://www.retail.example/CentralV6/Central.asmx";
        }
        
        /// <summary>
        /// Invoke finds this method's SOAP attributes by the name string, so the string must match
        /// the C# method name exactly. Arguments go in an object array in declaration order, and
        /// the single response element comes back as results[0], cast to the declared return type.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.retail.example/CentralV6/Register", RequestNamespace="http://www.retail.example/CentralV6", ResponseNamespace="http://www.retail.example/CentralV6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CRegOut Register(CRegIn RegIn) {
            object[] results = this.Invoke("Register", new object[] {
                        RegIn});
            return ((CRegOut)(results[0]));
        }
        
        /// <summary>
        /// Starts the same request without blocking; the callback runs on completion, and the
        /// returned IAsyncResult must be passed to EndRegister to get the reply or the exception
        /// raised by the call.
        /// </summary>
        public System.IAsyncResult BeginRegister(CRegIn RegIn, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Register", new object[] {
                        RegIn}, callback, asyncState);
        }
        
        /// <summary>
        /// Blocks until the asynchronous call finishes if it has not yet, then unpacks results[0]
        /// as Register does.
        /// </summary>
        public CRegOut EndRegister(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CRegOut)(results[0]));
        }
        
        /// <summary>
        /// Sends a CCheckIn and returns a CCheckOut; both carry CSiteOp arrays, and the response
        /// also carries the SyncCnt and Queued arrays.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.retail.example/CentralV6/Checkpoint", RequestNamespace="http://www.retail.example/CentralV6", ResponseNamespace="http://www.retail.example/CentralV6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CCheckOut Checkpoint(CCheckIn CheckIn) {
            object[] results = this.Invoke("Checkpoint", new object[] {
                        CheckIn});
            return ((CCheckOut)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of Checkpoint; pair each call with exactly one EndCheckpoint.
        /// </summary>
        public System.IAsyncResult BeginCheckpoint(CCheckIn CheckIn, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Checkpoint", new object[] {
                        CheckIn}, callback, asyncState);
        }
        
        public CCheckOut EndCheckpoint(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CCheckOut)(results[0]));
        }
        
        /// <summary>
        /// Sends a CConfirm holding an array of CSetOp entries and returns a bare CTRLResult rather
        /// than a wrapper object.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.retail.example/CentralV6/ConfirmOps", RequestNamespace="http://www.retail.example/CentralV6", ResponseNamespace="http://www.retail.example/CentralV6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CTRLResult ConfirmOps(CConfirm Confirm) {
            object[] results = this.Invoke("ConfirmOps", new object[] {
                        Confirm});
            return ((CTRLResult)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of ConfirmOps; the result comes from EndConfirmOps.
        /// </summary>
        public System.IAsyncResult BeginConfirmOps(CConfirm Confirm, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConfirmOps", new object[] {
                        Confirm}, callback, asyncState);
        }
        
        public CTRLResult EndConfirmOps(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CTRLResult)(results[0]));
        }
        
        /// <summary>
        /// Same pattern as Register, with COrderIn as the single argument and COrderOut as the
        /// reply.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.retail.example/CentralV6/ProcessOrder", RequestNamespace="http://www.retail.example/CentralV6", ResponseNamespace="http://www.retail.example/CentralV6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public COrderOut ProcessOrder(COrderIn OrderIn) {
            object[] results = this.Invoke("ProcessOrder", new object[] {
                        OrderIn});
            return ((COrderOut)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of ProcessOrder; the result comes from EndProcessOrder.
        /// </summary>
        public System.IAsyncResult BeginProcessOrder(COrderIn OrderIn, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ProcessOrder", new object[] {
                        OrderIn}, callback, asyncState);
        }
        
        public COrderOut EndProcessOrder(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((COrderOut)(results[0]));
        }
        
        /// <summary>
        /// Same pattern, with CCardIn as the single argument and CCardOut as the reply.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.retail.example/CentralV6/ProcessCard", RequestNamespace="http://www.retail.example/CentralV6", ResponseNamespace="http://www.retail.example/CentralV6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CCardOut ProcessCard(CCardIn CardIn) {
            object[] results = this.Invoke("ProcessCard", new object[] {
                        CardIn});
            return ((CCardOut)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of ProcessCard; the result comes from EndProcessCard.
        /// </summary>
        public System.IAsyncResult BeginProcessCard(CCardIn CardIn, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ProcessCard", new object[] {
                        CardIn}, callback, asyncState);
        }
        
        public CCardOut EndProcessCard(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CCardOut)(results[0]));
        }
        
        /// <summary>
        /// Same pattern, with CDiscountTransIn, including its CItemTrans array, as the argument.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.retail.example/CentralV6/DiscountTrans", RequestNamespace="http://www.retail.example/CentralV6", ResponseNamespace="http://www.retail.example/CentralV6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CDiscountTransOut DiscountTrans(CDiscountTransIn DiscountTransIn) {
            object[] results = this.Invoke("DiscountTrans", new object[] {
                        DiscountTransIn});
            return ((CDiscountTransOut)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of DiscountTrans; the result comes from EndDiscountTrans.
        /// </summary>
        public System.IAsyncResult BeginDiscountTrans(CDiscountTransIn DiscountTransIn, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DiscountTrans", new object[] {
                        DiscountTransIn}, callback, asyncState);
        }
        
        public CDiscountTransOut EndDiscountTrans(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CDiscountTransOut)(results[0]));
        }
        
        /// <summary>
        /// Takes no arguments, so an empty array is passed, but the reply is still read from
        /// results[0].
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.retail.example/CentralV6/GetEnums", RequestNamespace="http://www.retail.example/CentralV6", ResponseNamespace="http://www.retail.example/CentralV6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CCTRLEnums GetEnums() {
            object[] results = this.Invoke("GetEnums", new object[0]);
            return ((CCTRLEnums)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of GetEnums, also with an empty argument array.
        /// </summary>
        public System.IAsyncResult BeginGetEnums(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetEnums", new object[0], callback, asyncState);
        }
        
        public CCTRLEnums EndGetEnums(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CCTRLEnums)(results[0]));
        }
    }
    
    /// <summary>
    /// Request body for Register. Each public field becomes a child element of the same name, so
    /// renaming a field changes the wire format.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.retail.example/CentralV6")]
    public class CRegIn {
        
        public int SiteID;
        
        public int BrokerID;
        
        public int FormatRev;
        
        public int CentralRev;
        
        public string RemoteID;
        
        public string Title;
        
        public string SiteKey;
        
        public string AccessKey;
        
        public string SourceAddress;
        
        public string SourceMachine;
        
        public System.DateTime RemoteTime;
    }
    
    /// <summary>
    /// Reply to GetEnums, holding one field of each of seven CTRL types.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.retail.example/CentralV6")]
    public class CCTRLEnums {
        
        public CTRLResult ResultCode;
        
        public CTRLRequests Requests;
        
        public CTRLSyncItem SyncItem;
        
        public CTRLOpState OpState;
        
        public CTRLOperation Operation;
        
        public CTRLSetStatus SetStatus;
        
        public CTRLOrderAction OrderAction;
    }
    
    /// <summary>
    /// Reply to DiscountTrans: a customer id and a result code.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.retail.example/CentralV6")]
    public class CDiscountTransOut {
        
        public int CustomerID;
        
        public CTRLResult ResultCode;
    }
    
    /// <summary>
    /// One line item of a DiscountTrans request, sent as an element of CDiscountTransIn.ItemTrans.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.retail.example/CentralV6")]
    public class CItemTrans {
        
        public int DiscountID;
        
        public int ItemID;
        
        public string Action;
        
        public double Value;
    }
    
    /// <summary>
    /// Request body for DiscountTrans; ItemTrans is serialized as a repeated sequence of CItemTrans
    /// elements.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.retail.example/CentralV6")]
    public class CDiscountTransIn {
        
        public int SiteID;
        
        public string SiteKey;
        
        public string AccessKey;
        
        public int CustomerID;
        
        public CItemTrans[] ItemTrans;
    }
    
    /// <summary>
    /// Reply to ProcessCard.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.retail.example/CentralV6")]
    public class CCardOut {
        
        public int CustomerID;
        
        public int TransID;
        
        public string TransInfo;
        
        public CTRLResult ResultCode;
    }
    
    /// <summary>
    /// Request body for ProcessCard. The value-type fields, including CreditCardExpires, are always
    /// written, even when left at their defaults.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.retail.example/CentralV6")]
    public class CCardIn {
        
        public int SiteID;
        
        public int CustomerID;
        
        public int TransID;
        
        public string SiteKey;
        
        public string AccessKey;
        
        public double Total;
        
        public string CreditCardName;
        
        public string CreditCardCode;
        
        public string CreditCardNumber;
        
        public System.DateTime CreditCardExpires;
    }
    
    /// <summary>
    /// Reply to ProcessOrder.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.retail.example/CentralV6")]
    public class COrderOut {
        
        public int OrderID;
        
        public string TransInfo;
        
        public CTRLResult ResultCode;
    }
    
    /// <summary>
    /// Request body for ProcessOrder.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.retail.example/CentralV6")]
    public class COrderIn {
        
        public int SiteID;
        
        public int OrderID;
        
        public double Total;
        
        public string Action;
        
        public string SiteKey;
        
        public string AccessKey;
        
        public string TrackingNum;
    }
    
    /// <summary>
    /// One entry in CConfirm.SetOps; OperationID and RemoteKey are the same field names that
    /// CSiteOp carries.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.retail.example/CentralV6")]
    public class CSetOp {
        
        public int OperationID;
        
        public int RemoteKey;
        
        public int NumBytes;
        
        public int LoadTime;
        
        public string Status;
        
        public bool Success;
        
        public string Result;
        
        public string Comment;
    }
    
    /// <summary>
    /// Request body for ConfirmOps.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.retail.example/CentralV6")]
    public class CConfirm {
        
        public int BrokerID;
        
        public string BrokerKey;
        
        public string AccessKey;
        
        public CSetOp[] SetOps;
    }
    
    /// <summary>
    /// Reply to Checkpoint; SyncCnt, Queued and SiteOps are arrays whose lengths are set by the
    /// reply, not by this class.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.retail.example/CentralV6")]
    public class CCheckOut {
        
        public CTRLResult ResultCode;
        
        public System.DateTime CentralTime;
        
        public int ProcessTime;
        
        public int Requests;
        
        public int Heartbeat;
        
        public int Earlybeat;
        
        public string AccessKey;
        
        public int BatchNum;
        
        public int[] SyncCnt;
        
        public bool[] Queued;
        
        public CSiteOp[] SiteOps;
    }
    
    /// <summary>
    /// One operation entry, used both in CCheckIn.SiteOps and in CCheckOut.SiteOps.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.retail.example/CentralV6")]
    public class CSiteOp {
        
        public int RemoteKey;
        
        public int OperationID;
        
        public string Operation;
        
        public string Params;
        
        public string Pathname;
        
        public string Comment;
        
        public string State;
    }
    
    /// <summary>
    /// Request body for Checkpoint; it carries two DateTime fields, RemoteTime and CentralTime.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.retail.example/CentralV6")]
    public class CCheckIn {
        
        public System.DateTime RemoteTime;
        
        public System.DateTime CentralTime;
        
        public int BrokerID;
        
        public string BrokerKey;
        
        public string AccessKey;
        
        public int BatchNum;
        
        public int FormatRev;
        
        public int CentralRev;
        
        public CSiteOp[] SiteOps;
    }
    
    /// <summary>
    /// Reply to Register.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.retail.example/CentralV6")]
    public class CRegOut {
        
        public CTRLResult ResultCode;
        
        public System.DateTime CentralTime;
        
        public int ProcessTime;
        
        public int ClientID;
        
        public int BrokerID;
        
        public int FTPPort;
        
        public string FTPServer;
        
        public string FTPUsername;
        
        public string FTPPassword;
        
        public string BrokerKey;
        
        public string AccessKey;
    }
}
