/*
 * Links a single Tax into a tax group with a flag for printing it on the receipt.
 * TaxGroup.RateRollup reaches Tax.TaxRate through these items and skips any whose Tax is null.
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary description for TaxGroupItem.
	/// </summary>
	public class TaxGroupItem : Entity
	{
		private Tax		_tax;
		private bool	_printOnReceipt;

		public Tax Tax
		{
			get { return _tax; }
			set { _tax = value; }
		}

		public bool PrintOnReceipt
		{
			get { return _printOnReceipt; }
			set { _printOnReceipt = value; }
		}

		public TaxGroupItem() {}
	}
}
