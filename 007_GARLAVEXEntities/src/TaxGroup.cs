using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	public class TaxGroup : Entity
	{
		public enum TaxMatchTypes 
		{
			Always,
			State,
			Zip
		}

		/// <summary>
		/// The constant is never applied in the constructor; _taxCustomerMatch starts at the enum's
		/// first value, which is Always as well.
		/// </summary>
		private const TaxMatchTypes DefaultTaxCustomerMatch = TaxMatchTypes.Always;

		private BusinessString			_name;
		private BusinessString			_code;
		private TaxMatchTypes			_taxCustomerMatch;
		private String					_stateMatch;
		private String					_zip1Match;
		private String					_zip2Match;
		private bool					_taxOnMargin;
		private BusinessDateTime		_rowUpdated;

		private EntityCollection		_taxGroupItems;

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

		public TaxMatchTypes TaxCustomerMatch
		{
			get { return _taxCustomerMatch; }
			set 
			{ 
				_taxCustomerMatch = value; 
			}
		}

		public String State
		{
			get 
			{ 
				// Under State matching, an empty or null state reads as the wildcard "*"; other
				// match types return the stored value unchanged.
				if(TaxCustomerMatch == TaxMatchTypes.State && (_stateMatch == null || _stateMatch.Length < 1))
					return "*";
				return _stateMatch; 
			}
			set { _stateMatch = value; }
		}

		public String Zip1
		{
			get 
			{ 
				// Under Zip matching, an empty or null zip reads as "*"; Zip2 follows the same
				// rule.
				if(TaxCustomerMatch == TaxMatchTypes.Zip && (_zip1Match == null || _zip1Match.Length < 1))
					return "*";
				return _zip1Match; 
			}
			set { _zip1Match = value; }
		}

		public String Zip2
		{
			get 
			{ 
				if(TaxCustomerMatch == TaxMatchTypes.Zip && (_zip2Match == null || _zip2Match.Length < 1))
					return "*";
				return _zip2Match; 
			}
			set { _zip2Match = value; }
		}

		public bool TaxOnMargin
		{
			get { return _taxOnMargin; }
			set { _taxOnMargin = value; }
		}

		/// <summary>
		/// New column that must be added to Server, Customer and Palmpilot. Previously, the
		/// tax group's update date was calculated from the individual taxes that were in the
		/// tax group.  However, they never get deleted so the update date would never change
		/// when the tax for the group would be deleted.
		/// <para>The actual updated column is still used for updating the last date and time a tax 
		/// was associated to or disassociated from a tax group. In other words, whenever a sync
		/// occurs with the palm pilot and a tax is associated or disassociated, the Updated column
		/// is updated with the current sync time.
		/// </para>
		/// </summary>
		public BusinessDateTime RowUpdated
		{
			get { return _rowUpdated; }
			set { _rowUpdated = value; }
		}

		/// <summary>
		/// Accessor for the TaxGroup's percent tax rate, calculated across all the taxes that
		/// belong to this tax group. This accessor is different from the normal get/set pairs
		/// for business objects. The user can't set a tax group's percent rate, because it is
		/// metadata that is managed elsewhere. The getter, on the other hand, computes and 
		/// returns the aggregated tax rate for this group.
		/// </summary>
		public BusinessPercent RateRollup
		{
			get
			{
				// Rates of member taxes are simply summed. Example: 5% + 2.5% = 7.5%. Fixed
				// amounts, limits and compounding are left out.
				decimal rate = 0;

				if ((TaxGroupItems != null) && (TaxGroupItems.Entities != null))
				{
					foreach(Entity entity in TaxGroupItems.Entities)
					{
						TaxGroupItem group = (TaxGroupItem) entity;
						// Null items, taxes or rates are skipped instead of throwing.
						if (group != null && group.Tax != null && group.Tax.TaxRate != null)
							rate += group.Tax.TaxRate.Value;
					}
				}

				return new BusinessPercent(rate);
			}
		}

		public EntityCollection TaxGroupItems
		{
			get { return _taxGroupItems; }
			set { _taxGroupItems = value; }
		}

		/// <summary>
		/// Copy values to the specified client object.
		/// This client object should correspond to the server object values.
		/// </summary>
		/// <param name="entityTo"></param>
		public override void DataSyncCopyTo(Entity entityTo)
		{
			base.DataSyncCopyTo (entityTo);

			TaxGroup	groupTo	= entityTo as TaxGroup;
			// TaxOnMargin is the only field copied beyond the base; match, zip and state settings
			// are not.
			if(groupTo	!=	null)
				groupTo.TaxOnMargin	=	this.TaxOnMargin;
		}

		public override DateTime GetUpdated()
		{
			// Returns the later of Updated and RowUpdated; NullDate when both are null.
			DateTime date = Timeline.NullDate;

			// If Updated is set but RowUpdated is null, the result is Updated.
			if (Updated == null)
			{
				if (RowUpdated != null)
					date = RowUpdated.Value;
			}
			else
			{
				if (RowUpdated != null)
				{
					if (Updated.Value >= RowUpdated.Value)
						date = Updated.Value;
					else
						date = RowUpdated.Value;
				}
				else
					date = Updated.Value;
			}

			return date;
		}

		public TaxGroup() 
		{ 
			// The items start out null, so RateRollup and callers must handle a missing
			// collection.
			_taxGroupItems	= null;
		}
	}
}
