/*
 * Holds five plain values describing a sale: customer number, total quantity, store name, register
 * number and cashier name. They are settable properties with no loading, checking or defaults.
 */
namespace GARLAVEX.Entities
{
    using GARLAVEX.Platform;
    using GARLAVEX.Platform.BusinessTypes;

    public class Client : Entity
    {
        #region Local Attributes
        private int     _customerId;
        private int     _totalQuantity;
        private string  _storeName;
        private int     _registerNumber;
        private string  _cashierName;
        #endregion

        /// <summary>
        /// Nothing is set here, so the three numbers start at zero and the two names stay null
        /// until they are assigned.
        /// </summary>
        public Client() : base()
        {
        }

        #region Public Properties
		public int CustomerId 
		{
			get { return _customerId;}
			set { _customerId = value;}
		}
		public int TotalQuantity 
		{
			get { return _totalQuantity; }
			set { _totalQuantity = value; }
		}
		public string StoreName 
		{
			get { return _storeName; }
			set { _storeName = value; }
		}
		public int RegisterNumber 
		{
			get { return _registerNumber; }
			set { _registerNumber = value; }
		}
		public string CashierName 
		{
			get { return _cashierName; }
			set { _cashierName = value; }
		}
		#endregion
    }
}
