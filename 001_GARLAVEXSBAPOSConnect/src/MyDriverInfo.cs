/*
 * Carries a fixed set of driver details through the accounting library's IDriverInfo interface.
 * The constructor copies all eight values into private fields, and each interface property returns
 * one of them unchanged, so an instance never changes after it is created. AppliedTypes is the
 * only member with no backing field.
 */
using System;
using Microsoft.BusinessSolutions.SmallBusinessAccounting;

namespace GARLAVEX.SBA.POSConnect {
    public class MyDriverInfo : Microsoft.BusinessSolutions.SmallBusinessAccounting.IDriverInfo {
        private Guid driverGuid;
        private DriverType driverType;
        private bool isForBillPay;
        private string methodName;
        private string addinName;
        private string description;
        private Guid ownerGuid;
        private string driverInstanceTypeFullName;

        /// <summary>
        /// No argument is checked, so null strings or empty Guids are stored and later returned
        /// exactly as given.
        /// </summary>
        public MyDriverInfo(Guid driverGuid, DriverType driverType, bool isForBillPay, string methodName, string addinName, string description, Guid ownerGuid, string driverInstanceTypeFullName) {
            this.driverGuid = driverGuid;
            this.driverType = driverType;
            this.isForBillPay = isForBillPay;
            this.methodName = methodName;
            this.addinName = addinName;
            this.description = description;
            this.ownerGuid = ownerGuid;
            this.driverInstanceTypeFullName = driverInstanceTypeFullName;
        }

#region IDriverInfo Members

        public Guid DriverGuid {
            get {
                return this.driverGuid;
            }
        }

        public DriverType DriverType {
            get {
                return this.driverType;
            }
        }

        /// <summary>
        /// Exposes the constructor's isForBillPay flag under the interface's property name.
        /// </summary>
        public bool IsForPayingBills {
            get {
                return this.isForBillPay;
            }
        }

        public string MethodName {
            get {
                return this.methodName;
            }
        }

        public string AddinName {
            get {
                return this.addinName;
            }
        }

        public string Description {
            get {
                return this.description;
            }
        }

        public Guid OwnerGuid {
            get {
                return this.ownerGuid;
            }
        }

        /// <summary>
        /// Returns the full type name exactly as it was passed in; nothing here loads or resolves
        /// that type.
        /// </summary>
        public string DriverInstanceTypeFullName {
            get {
                return this.driverInstanceTypeFullName;
            }
        }

        public System.Type[] AppliedTypes {
            get {
                // Always null, whatever the constructor received.
                return null;
            }
        }
#endregion
    }
}
