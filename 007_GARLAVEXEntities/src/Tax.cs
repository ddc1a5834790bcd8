/*
 * A tax entity holding a name, a code, a percent rate, a fixed amount, minimum and maximum taxable
 * amounts and two flags, with no logic of its own. TaxGroupItem places a Tax in a group, and
 * TaxGroup.RateRollup adds up TaxRate across those items.
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary description for Tax.
	/// </summary>
	public class Tax : Entity
	{
		private BusinessString		_name;
		private BusinessString		_code;
		private BusinessMoney		_minTaxable;
		private BusinessMoney		_maxTaxable;
		/// <summary>
		/// This may be null. The group rollup skips a null rate, so it adds nothing to the total.
		/// </summary>
		private BusinessPercent		_taxRate;
		private BusinessMoney		_fixedAmount;
		private bool				_includePreviousTax;
		private bool				_applyOverMinimum;

		public override BusinessString Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public BusinessString Code
		{
			get { return _code; }
			set { _code = value; }
		}
		public BusinessMoney MinTaxable
		{
			get { return _minTaxable; }
			set { _minTaxable = value; }
		}

		public BusinessMoney MaxTaxable
		{
			get { return _maxTaxable; }
			set { _maxTaxable = value; }
		}

		public BusinessPercent TaxRate
		{
			get { return _taxRate; }
			set { _taxRate = value; }
		}

		public BusinessMoney FixedAmount
		{
			get { return _fixedAmount; }
			set { _fixedAmount = value; }
		}

		public bool IncludePreviousTax
		{
			get { return _includePreviousTax; }
			set { _includePreviousTax = value; }
		}

		public bool ApplyOverMinimum
		{
			get { return _applyOverMinimum; }
			set { _applyOverMinimum = value; }
		}

		public Tax() {}
	}
}
