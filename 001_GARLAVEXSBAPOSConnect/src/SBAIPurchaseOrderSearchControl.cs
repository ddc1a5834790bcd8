/*
 * Holds the values for one row of a list of purchase orders: a check state, an Id, a PO number, a
 * title, a supplier, a creation time with its display text, and a processed flag. A title subclass
 * fills the same fields with caption text, so caption rows and data rows can be handled as one
 * type. Two rows are equal when their Id values match.
 */
using System.Windows.Forms;
using Microsoft.Win32;


using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.SBA.POSConnect
{
	public class PurchaseOrderRowData
	{

		public enum PurchaseOrderRowStyle
		{
			Normal = 0,
			Title,
		}
		#region Members
		private PurchaseOrderRowStyle _style;
		private System.Windows.Forms.ButtonState _state;
		private BusinessId _id;
		private string _poNumber;
		protected string _title;
		private string _supplierName;
		private BusinessDateTime _created;
		protected string _createdString;
		private bool _processed;
		#endregion
		#region Construction
		/// <summary>
		/// Sets only the style and the check state; the subclass fills the text fields afterwards.
		/// </summary>
		protected PurchaseOrderRowData(PurchaseOrderRowStyle style, bool check)
		{
			_style = style;
			if (check)
				_state = ButtonState.Checked;
			else
				_state = ButtonState.Normal;
		}

		public PurchaseOrderRowData( BusinessId id,
									string poNumber, 
									string title, 
									string supplierName,
									BusinessDateTime created,
									bool processed)
		{
			_style = PurchaseOrderRowStyle.Normal;
			// Rows built here always start checked, whatever the processed flag says.
			this._state = ButtonState.Checked;

			this.Id = id;
			this.PONumber = poNumber;
			this.SupplierName = supplierName;
			this.Title = title;
			this.Created = created;
			_processed = processed;
		}
		#endregion

		#region Methods
		public override string ToString()
		{
			return _poNumber;
		}
		public override bool Equals(object obj)
		{
			PurchaseOrderRowData data = obj as PurchaseOrderRowData;
			if (data == null)
				return false;
			// Only the Id values are compared; PO number, title and the other fields play no part.
			return (data.Id.Value == this.Id.Value);
		}
		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}
		#endregion
		#region Properties
		public PurchaseOrderRowStyle Style
		{
			get {return _style;}
		}

		public System.Windows.Forms.ButtonState State
		{
			get { return _state; }
			set { _state = value;}
		}

		public BusinessId Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public string PONumber
		{
			get { return _poNumber; }
			set { _poNumber = value; }
		}

		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}
		public string SupplierName
		{
			get { return _supplierName; }
			set { _supplierName = value; }
		}
		public BusinessDateTime Created
		{
			get { return _created; }
			// Setting Created also refreshes the cached CreatedString, formatted with "g" as a
			// short date plus short time in the current culture.
			set { _created = value; _createdString = _created.Value.ToString("g");}
		}
	
		public bool Processed
		{
			get {return _processed;}
			set {_processed = value; }
		}
		public string CreatedString
		{
			get { return _createdString; }
		}
		#endregion
	}

	public class TitlePurchaseOrderRowData : PurchaseOrderRowData
	{
		#region Construction
		public TitlePurchaseOrderRowData(string poNumber, 
											string title, 
											string supplier,
											string created) 
			: base(PurchaseOrderRowStyle.Title, true)
		{
			PONumber = poNumber;
			_title = title;
			SupplierName = supplier;
			// Caption rows store their created text directly and never call the Created setter, so
			// they need no BusinessDateTime.
			_createdString = created;
		}
		#endregion


	}
}
