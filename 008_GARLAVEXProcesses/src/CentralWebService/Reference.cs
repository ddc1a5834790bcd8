namespace GARLAVEX.Processes.CentralWebService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    // The proxy of the other shape (EFind order ids, Guid site key); ScCentral.cs holds the one the processes call.
#if CENTRAL_EFIND_PROXY
    using GARLAVEX.Base;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CentralSoap", Namespace="http://central.example/CentralV6")]
    public partial class Central : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public Central() {
            this.Url = "http://203.0.113.10/CentralV6/Central.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://central.example/CentralV6/ProcessOrder", RequestNamespace="http://central.example/CentralV6", ResponseNamespace="http://central.example/CentralV6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public COrderOut ProcessOrder(COrderIn theOrder) {
            object[] results = this.Invoke("ProcessOrder", new object[] {
                        theOrder});
            return ((COrderOut)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginProcessOrder(COrderIn theOrder, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ProcessOrder", new object[] {
                        theOrder}, callback, asyncState);
        }
        
        /// <remarks/>
        public COrderOut EndProcessOrder(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((COrderOut)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://central.example/CentralV6")]
    public partial class COrderIn {
        
        private System.Guid siteKeyField;
        
        private string siteIDField;
        
        private string actionField;
        
        private EFind orderIDField;
        
        private double totalField;
        
        /// <remarks/>
        public System.Guid SiteKey {
            get {
                return this.siteKeyField;
            }
            set {
                this.siteKeyField = value;
            }
        }
        
        /// <remarks/>
        public string SiteID {
            get {
                return this.siteIDField;
            }
            set {
                this.siteIDField = value;
            }
        }
        
        /// <remarks/>
        public string Action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }
        
        /// <remarks/>
        public EFind OrderID {
            get {
                return this.orderIDField;
            }
            set {
                this.orderIDField = value;
            }
        }
        
        /// <remarks/>
        public double Total {
            get {
                return this.totalField;
            }
            set {
                this.totalField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://central.example/CentralV6")]
    public partial class COrderOut {
        
        private CTRLResult resultCodeField;
        
        private EFind orderIDField;
        
        private string transInfoField;
        
        /// <remarks/>
        public CTRLResult ResultCode {
            get {
                return this.resultCodeField;
            }
            set {
                this.resultCodeField = value;
            }
        }
        
        /// <remarks/>
        public EFind OrderID {
            get {
                return this.orderIDField;
            }
            set {
                this.orderIDField = value;
            }
        }
        
        /// <remarks/>
        public string TransInfo {
            get {
                return this.transInfoField;
            }
            set {
                this.transInfoField = value;
            }
        }
    }
#endif
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://central.example/CentralV6")]
    public enum CTRLOrderAction {
        
        /// <remarks/>
        FinalizeOrder,
        
        /// <remarks/>
        CancelOrder,
        
        /// <remarks/>
        RefundAmount,
        
        /// <remarks/>
        OrderShipped,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://central.example/CentralV6")]
    public enum CTRLResult {
        
        /// <remarks/>
        Success,
        
        /// <remarks/>
        Failure,
        
        /// <remarks/>
        BadTimeSync,
        
        /// <remarks/>
        CentralBusy,
        
        /// <remarks/>
        Deactivated,
        
        /// <remarks/>
        BadAccessKey,
        
        /// <remarks/>
        MaxNumBrokers,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://central.example/CentralV6")]
    public enum CTRLSyncItem {
        
        /// <remarks/>
        SyncCntFileStoreUpdate,
        
        /// <remarks/>
        SyncCntFileStoreDelete,
        
        /// <remarks/>
        SyncCntSiteUpdate,
        
        /// <remarks/>
        SyncCntSiteDelete,
        
        /// <remarks/>
        SyncCntCustomersUpdate,
        
        /// <remarks/>
        SyncCntCustomersDelete,
        
        /// <remarks/>
        SyncCntEventsUpdate,
        
        /// <remarks/>
        SyncCntEventsDelete,
        
        /// <remarks/>
        SyncCntClubsUpdate,
        
        /// <remarks/>
        SyncCntClubsDelete,
        
        /// <remarks/>
        SyncCntSubscriberUpdate,
        
        /// <remarks/>
        SyncCntSubscriberDelete,
        
        /// <remarks/>
        SyncCntProductOrderUpdate,
        
        /// <remarks/>
        SyncCntProductOrderDelete,
        
        /// <remarks/>
        SyncCntProductCategoryUpdate,
        
        /// <remarks/>
        SyncCntProductCategoryDelete,
        
        /// <remarks/>
        SyncCntProductItemUpdate,
        
        /// <remarks/>
        SyncCntProductItemDelete,
        
        /// <remarks/>
        SyncCntProductClassUpdate,
        
        /// <remarks/>
        SyncCntProductClassDelete,
        
        /// <remarks/>
        SyncCntProductVariantUpdate,
        
        /// <remarks/>
        SyncCntProductVariantDelete,
        
        /// <remarks/>
        SyncCntShippingCarrierUpdate,
        
        /// <remarks/>
        SyncCntShippingCarrierDelete,
        
        /// <remarks/>
        SyncCntShippingZoneUpdate,
        
        /// <remarks/>
        SyncCntShippingZoneDelete,
        
        /// <remarks/>
        SyncCntTaxGroupUpdate,
        
        /// <remarks/>
        SyncCntTaxGroupDelete,
        
        /// <remarks/>
        SyncCntEventRsvpUpdate,
        
        /// <remarks/>
        SyncCntEventRsvpDelete,
        
        /// <remarks/>
        SyncCntClubRosterUpdate,
        
        /// <remarks/>
        SyncCntClubRosterDelete,
        
        /// <remarks/>
        SyncCntSubscriberRosterUpdate,
        
        /// <remarks/>
        SyncCntSubscriberRosterDelete,
        
        /// <remarks/>
        SyncCntCustomerShippingUpdate,
        
        /// <remarks/>
        SyncCntCustomerShippingDelete,
        
        /// <remarks/>
        SyncCntBrokerProfileUpdate,
        
        /// <remarks/>
        SyncCntClientProfileUpdate,
        
        /// <remarks/>
        SyncCntReasonCodeUpdate,
        
        /// <remarks/>
        SyncCntReasonCodeDelete,
        
        /// <remarks/>
        SyncCntProductOrderSummaryUpdate,
        
        /// <remarks/>
        SyncCntProductOrderSummaryDelete,
        
        /// <remarks/>
        SyncCntDiscountRuleUpdate,
        
        /// <remarks/>
        SyncCntDiscountRuleDelete,
        
        /// <remarks/>
        SyncCntDiscountBalanceUpdate,
        
        /// <remarks/>
        SyncCntDiscountBalanceDelete,
        
        /// <remarks/>
        SyncCntDiscountCouponUpdate,
        
        /// <remarks/>
        SyncCntDiscountCouponDelete,
        
        /// <remarks/>
        SyncCntLoyaltyRuleUpdate,
        
        /// <remarks/>
        SyncCntLoyaltyRuleDelete,
        
        /// <remarks/>
        SyncCntLoyaltyProgramUpdate,
        
        /// <remarks/>
        SyncCntLoyaltyProgramDelete,
        
        /// <remarks/>
        SyncCntLoyaltyRosterUpdate,
        
        /// <remarks/>
        SyncCntLoyaltyRosterDelete,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://central.example/CentralV6")]
    public enum CTRLOperation {
        
        /// <remarks/>
        Import_Entity,
        
        /// <remarks/>
        Import_Process,
        
        /// <remarks/>
        Import_FileStore,
        
        /// <remarks/>
        Export_Entity,
        
        /// <remarks/>
        Export_Process,
        
        /// <remarks/>
        Export_FileStore,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://central.example/CentralV6")]
    public enum CTRLSetStatus {
        
        /// <remarks/>
        Status_Close,
        
        /// <remarks/>
        Status_Confirm,
        
        /// <remarks/>
        Status_Requeue,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://central.example/CentralV6")]
    public enum CTRLOpState {
        
        /// <remarks/>
        OperationPassed,
        
        /// <remarks/>
        OperationFailed,
        
        /// <remarks/>
        TransmitApproved,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://central.example/CentralV6")]
    public enum CTRLRequests {
        
        /// <remarks/>
        ResetSystem,
        
        /// <remarks/>
        RebootSystem,
        
        /// <remarks/>
        InitiateSleep,
        
        /// <remarks/>
        InitiateWake,
        
        /// <remarks/>
        ImportDebugLogs,
        
        /// <remarks/>
        ClearSyncCounts,
        
        /// <remarks/>
        RevertSystem,
        
        /// <remarks/>
        UpgradeSystem,
        
        /// <remarks/>
        InitializeRemote,
        
        /// <remarks/>
        ImportDBSnapshot,
        
        /// <remarks/>
        InitiateSelfTest,
    }
}
