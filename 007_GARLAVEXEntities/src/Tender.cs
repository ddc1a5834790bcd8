/*
 * A tender entity made of a name, a code and a TenderType, with no behaviour beyond its get/set
 * pairs.
 */
using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary description for Tender.
	/// </summary>
	public class Tender : Entity
	{
		/// <summary>
		/// Other is the first member, so a new Tender has Type Other until it is set.
		/// </summary>
		public enum TenderType
		{
			Other,
			Cash,
			Check,
			Credit,
			Account,
			NonTender
		}

		private BusinessString	_name;
		private BusinessString	_code;
		private TenderType		_type;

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

		public TenderType Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public Tender() {}
	}
}
