/*
 * Writes the delivery receivers of selected sales orders to a comma-separated file: a title row
 * first, then one row for each order. Execute opens the file and calls ExportTitles once. It then
 * loads each selected order and passes that order's receiver to ExportFields. Both row writers
 * take their columns, in order, from GetExportPairs, which a derived class overrides to define a
 * format; the base returns null, so a base instance writes an empty file. Each field value passes
 * through the overridable CustomFieldConversion, and ConvertStateCodes and ConvertCountryCodes
 * give derived classes name-to-code lookups for that step.
 */
using System;
using System.Collections;
using System.IO;
using GARLAVEX.Platform;
using GARLAVEX.Entities;
using GARLAVEX.Platform.Framework;

namespace GARLAVEX.Processes
{
	#region ExportOrdersProcess - Export DAT File Support Process
	#region ExportOrdersProcess - Exported DAT File Export Process
	public class ExportOrdersProcess : BusinessProcess
	{
		/// <summary>
		/// One output column: Title is the header text and Property is the receiver path read for
		/// each row; a null Property leaves that column empty in every data row.
		/// </summary>
		protected struct ExportPropertyPair
		{
			public string Title;
			public string Property;

			public ExportPropertyPair( string title, string property )
			{
				Title = title;
				Property = property;
			}
		}

		/// <summary>
		/// One row of a code table: Name is the spelled-out form matched against the input and Code
		/// replaces it; a null or empty Code leaves a matched name as it is.
		/// </summary>
		public class LookupEntry
		{
			public string Code;
			public string Name;

			public LookupEntry( string code, string name )
			{
				Code = code;
				Name = name;
			}
		}

		/// <summary>
		/// ConvertCode substitutes these when the state or country value is null or empty.
		/// </summary>
		protected const string DefaultStateCode		= "WA";
		protected const string DefaultCountryCode	= "US";

		/// <summary>
		/// Written after every column, the last one included, so each row ends with a trailing
		/// comma; its first character is also stripped from field values.
		/// </summary>
		private const string ColumnSeparator		= ",";
		/// <summary>
		/// Put in front of each pair's Property to form the path given to GetNamespaceProperty,
		/// e.g. "Address.City" becomes "DeliveryReceiver.Address.City".
		/// </summary>
		private const string ReceiverPrefix			= "DeliveryReceiver.";

		private ExportCarriers _exportCarrier;

		// Derived processes can override to return rules of specific export format
		protected virtual ExportPropertyPair[] GetExportPairs()
		{
			// Null means no columns: ExportTitles and ExportFields then write nothing, not even a
			// line break, and still return true.
			return null;
		}
		// Derived processes can override to perform custom conversions
		protected virtual void CustomFieldConversion( string property, ref string data )
		{
		}

		/// <summary>
		/// Writes the header row and returns false only for a null writer. The columns match
		/// ExportFields one for one because both walk the same GetExportPairs array in order.
		/// </summary>
		public bool ExportTitles( StreamWriter writer )
		{
			if ( writer == null )
				return false;

			ExportPropertyPair[] pairs = GetExportPairs();
			if ( pairs != null )
			{
				int counter					= 1;

				foreach ( ExportPropertyPair pair in pairs )
				{
					string title			= pair.Title;
					// A missing or empty title gets a 1-based placeholder, so a third pair without
					// a title prints "Column 3".
					string data				= (title != null && title.Length > 0) ? title : String.Format( "Column {0}", counter );

					writer.Write( data );
					writer.Write( ColumnSeparator );
					++counter;
				}
				writer.WriteLine();
			}
			return true;
		}
		/// <summary>
		/// Writes one data row for a receiver and returns false, writing nothing, when the writer
		/// or the receiver is null.
		/// </summary>
		public bool ExportFields( StreamWriter writer, DeliveryReceiver receiver )
		{
			if ( writer == null || receiver == null )
				return false;

			ExportPropertyPair[] pairs = GetExportPairs();
			if ( pairs != null )
			{
				foreach ( ExportPropertyPair pair in pairs )
				{
					string data				= null;
					string property			= pair.Property;

					if ( property != null )
					{
						string name			= ReceiverPrefix + property;
						// Null here leaves data null, which still reaches CustomFieldConversion
						// below.
						object value		= receiver.GetNamespaceProperty( name );
						if ( value != null )
						{
							data			= value.ToString();
							if ( data != null )
								data		= StrUtil.RemoveChar( data, ColumnSeparator[0] );
							if ( data != null )
							    data		= data.Trim();
						}
						// Runs even when the lookup gave null, so an override can supply a value
						// for a missing field; ConvertCode, for instance, turns null or empty
						// input into its default code.
						CustomFieldConversion( property, ref data );
					}
					// An empty value still gets its separator below, so every row keeps the same
					// column count as the header.
					if ( data != null && data.Length > 0 )
						writer.Write( data );
					writer.Write( ColumnSeparator );
				}
				writer.WriteLine();
			}
			return true;
		}
		/// <summary>
		/// Creates or truncates the file, writes the header and one row for each loaded order, and
		/// returns true only if nothing threw. Exceptions are logged and not rethrown, so a caller
		/// sees only false, and the file may then hold the rows written before the failure.
		/// </summary>
		public bool Execute( Hashtable ordersSelected, string file )
		{
			bool result					= false;
			Stream stream				= null;
			StreamWriter writer			= null;
			try
			{
				stream					= new FileStream( file, FileMode.Create, FileAccess.ReadWrite );
				writer					= new StreamWriter( stream );

				// Return value not checked: the writer is non-null at this point, so the call can
				// only return true.
				ExportTitles( writer );
				// A null or empty selection yields a file holding only the header row.
				if ( ordersSelected != null && ordersSelected.Count > 0 )
				{
					// Rows follow Hashtable enumeration order, not the order in which entries were
					// added. A value that is not an EntitySelection throws InvalidCastException,
					// which the catch below turns into a false result.
					foreach ( EntitySelection selection in ordersSelected.Values )
					{
						if ( selection != null )
						{
							int id				= selection.Id;
							// A fresh order object for each selection; when Load fails, that order
							// is skipped with no row and no log entry.
							SalesOrder salesOrder = BusinessRegistry.Factory.CreateSalesOrder();
							if ( salesOrder.Load( new GARLAVEX.Platform.BusinessTypes.BusinessId( id ) ) )
							{
								DeliveryReceiver receiver = salesOrder.Receiver;

								// If the order has no receiver, ExportFields returns false and
								// this order adds no row.
								ExportFields( writer, receiver );
							}
						}
					}
				}
				result				= true;
			}
			catch ( Exception ex )
			{
				// Logged to the UI log together with the exception and the file name.
				string message		= String.Format( "Exporting to file {0} Failed!", file );
				Logger.LogError( Logger.Logs.UI, "ExportOrdersProcess.Execute()", message, this, ex );
			}
			finally
			{
				if ( writer != null )
				{
					// Flush comes before Close so that buffered rows reach the file, including
					// after an exception part way through.
					writer.Flush();
					writer.Close();
					writer = null;
				}
				// Still needed when the StreamWriter constructor threw and left writer null with
				// the file open; closing a stream the writer already closed is permitted.
				if ( stream != null )
				{
					stream.Close();
					stream	= null;
				}
			}
			return result;
		}
			
		/// <summary>
		/// Replaces data in place with the code of the first entry whose Name matches it, using
		/// StrUtil.Compare. Input that matches no entry is left unchanged.
		/// </summary>
		protected void ConvertCode( LookupEntry[] rgLookup, string defaultCode, ref string data )
		{
			// An empty table leaves data untouched, even null or empty data; the default applies
			// only after this check.
			if ( rgLookup == null || rgLookup.Length < 1 )
				return;
			if ( data == null || data.Length < 1 )
			{
				// E.g. an empty state becomes "WA" and an empty country becomes "US".
				data						= defaultCode;
				return;
			}
			// Entries are checked in array order and the first hit ends the search, so an earlier
			// entry takes precedence over a later one with the same name.
			foreach ( LookupEntry entry in rgLookup )
			{
				if ( entry != null )
				{
					if ( entry.Name != null )
					{
						// Trace: "Oregon" does not match "Washington" or "WA", then matches the
						// second entry's Name, so data becomes "OR".
						if ( StrUtil.Compare( data, entry.Name ) )
						{
							// An entry with a null Code keeps the matched name, e.g. country
							// "Serbia" stays "Serbia", and the search still stops.
							if ( entry.Code != null && entry.Code.Length > 0 )
								data			= entry.Code;
							break;
						}
					}
					// Input already equal to a code stops the search unchanged, e.g. state "CA"
					// stops on the California entry.
					if ( entry.Code != null && StrUtil.Compare( data, entry.Code ) )
						break;
				}
			}
		}
		/// <summary>
		/// Turns a spelled-out name of a U.S. state, a Canadian province or one of the territories
		/// listed into its two-letter code. Empty input becomes DefaultStateCode, and text not
		/// found is kept as written.
		/// </summary>
		protected void ConvertStateCodes( ref string state )
		{
			LookupEntry[] lookup	=	new LookupEntry[]
			{
				new LookupEntry( DefaultStateCode, "Washington" ),
				new LookupEntry( "OR", "Oregon" ),
				new LookupEntry( "CA", "California" ),
				new LookupEntry( "AL", "Alabama" ),
				new LookupEntry( "AL", "Alabama" ),
				new LookupEntry( "AK", "Alaska" ),
				new LookupEntry( "AZ", "Arizona" ),
				new LookupEntry( "AR", "Arkansas" ),
				new LookupEntry( "CO", "Colorado" ),
				new LookupEntry( "CT", "Connecticut" ),
				new LookupEntry( "DE", "Delaware" ),
				new LookupEntry( "DC", "District of Columbia" ),
				new LookupEntry( "FL", "Florida" ),
				new LookupEntry( "GA", "Georgia" ),
				new LookupEntry( "GU", "Guam" ),
				new LookupEntry( "HI", "Hawaii" ),
				new LookupEntry( "ID", "Idaho" ),
				new LookupEntry( "IL", "Illinois" ),
				new LookupEntry( "IN", "Indiana" ),
				new LookupEntry( "IA", "Iowa" ),
				new LookupEntry( "KS", "Kansas" ),
				new LookupEntry( "KY", "Kentucky" ),
				new LookupEntry( "LA", "Louisiana" ),
				new LookupEntry( "ME", "Maine" ),
				new LookupEntry( "MD", "Maryland" ),
				new LookupEntry( "MA", "Massachusetts" ),
				new LookupEntry( "MI", "Michigan" ),
				new LookupEntry( "MN", "Minnesota" ),
				new LookupEntry( "MS", "Mississippi" ),
				new LookupEntry( "MO", "Missouri" ),
				new LookupEntry( "MT", "Montana" ),
				new LookupEntry( "NE", "Nebraska" ),
				new LookupEntry( "NC", "North Carolina" ),
				new LookupEntry( "ND", "North Dakota" ),
				new LookupEntry( "NV", "Nevada" ),
				new LookupEntry( "NH", "New Hampshire" ),
				new LookupEntry( "NJ", "New Jersey" ),
				new LookupEntry( "NM", "New Mexico" ),
				new LookupEntry( "NY", "New York" ),
				new LookupEntry( "OH", "Ohio" ),
				new LookupEntry( "OK", "Oklahoma" ),
				new LookupEntry( "PR", "Puerto Rico" ),
				new LookupEntry( "PA", "Pennsylvania" ),
				new LookupEntry( "RI", "Rhode Island" ),
				new LookupEntry( "SC", "South Carolina" ),
				new LookupEntry( "SD", "South Dakota" ),
				new LookupEntry( "TN", "Tennessee" ),
				new LookupEntry( "TX", "Texas" ),
				new LookupEntry( "UT", "Utah" ),
				new LookupEntry( "VT", "Vermont" ),
				new LookupEntry( "VA", "Virginia" ),
				new LookupEntry( "VI", "Virgin Islands" ),
				new LookupEntry( "WV", "West Virginia" ),
				new LookupEntry( "WI", "Wisconsin" ),
				new LookupEntry( "WY", "Wyoming" ),
				new LookupEntry( "AB", "Alberta" ),
				new LookupEntry( "BC", "British Columbia" ),
				new LookupEntry( "MB", "Manitoba" ),
				new LookupEntry( "NB", "New Brunswick" ),
				new LookupEntry( "NF", "New Foundland" ),
				new LookupEntry( "NT", "Northwest Territories" ),
				new LookupEntry( "NS", "Nova Scotia" ),
				new LookupEntry( "ON", "Ontario" ),
				new LookupEntry( "PE", "Prince Edward Island" ),
				new LookupEntry( "QC", "Quebec" ),
				new LookupEntry( "SK", "Saskatchewan" ),
				new LookupEntry( "YT", "Yukon Territory" ),
			};
			// The table is rebuilt on every call and is not kept between calls.
			ConvertCode( lookup, DefaultStateCode, ref state );
		}
		/// <summary>
		/// Turns a spelled-out country name into a two-letter code. "United States", "USA",
		/// "U.S.A." and "U.S." all become "US", empty input becomes DefaultCountryCode, and a value
		/// such as "CA" ends on Canada's code and stays as it is.
		/// </summary>
		protected void ConvertCountryCodes( ref string country )
		{
			LookupEntry[] lookup	=	new LookupEntry[]
			{
				new LookupEntry( DefaultCountryCode, "United States" ),
				new LookupEntry( DefaultCountryCode, "USA" ),
				new LookupEntry( DefaultCountryCode, "U.S.A." ),
				new LookupEntry( DefaultCountryCode, "U.S." ),
				new LookupEntry( "CA", "Canada" ),
				new LookupEntry( null, "Aaland Islands" ),
				new LookupEntry( "DZ", "Algeria" ),
				new LookupEntry( "AS", "American Samoa" ),
				new LookupEntry( "AD", "Andorra" ),
				new LookupEntry( "AO", "Angola" ),
				new LookupEntry( "AR", "Argentina" ),
				new LookupEntry( "AM", "Armenia" ),
				new LookupEntry( "AW", "Aruba" ),
				new LookupEntry( null, "Ascension Island" ),
				new LookupEntry( "AU", "Australia" ),
				new LookupEntry( "AT", "Austria" ),
				new LookupEntry( "AZ", "Azerbaijan" ),
				new LookupEntry( "BH", "Bahrain" ),
				new LookupEntry( "BD", "Bangladesh" ),
				new LookupEntry( "BB", "Barbados" ),
				new LookupEntry( "BY", "Belarus" ),
				new LookupEntry( "BE", "Belgium" ),
				new LookupEntry( "BZ", "Belize" ),
				new LookupEntry( "BJ", "Benin" ),
				new LookupEntry( "BM", "Bermuda" ),
				new LookupEntry( "BT", "Bhutan" ),
				new LookupEntry( "BO", "Bolivia" ),
				new LookupEntry( "BA", "Bosnia-Herzegovina" ),
				new LookupEntry( "BW", "Botswana" ),
				new LookupEntry( "BR", "Brazil" ),
				new LookupEntry( "BN", "Brunei" ),
				new LookupEntry( "BG", "Bulgaria" ),
				new LookupEntry( "BF", "Burkina Faso" ),
				new LookupEntry( "BI", "Burundi" ),
				new LookupEntry( "KH", "Cambodia" ),
				new LookupEntry( "CM", "Cameroon" ),
				new LookupEntry( "CV", "Cape Verde Islands" ),
				new LookupEntry( "CF", "Central Africa" ),
				new LookupEntry( "TD", "Chad" ),
				new LookupEntry( "CL", "Chile" ),
				new LookupEntry( "CN", "China" ),
				new LookupEntry( "CO", "Colombia" ),
				new LookupEntry( "CK", "Cook Islands" ),
				new LookupEntry( "CR", "Costa Rica" ),
				new LookupEntry( "HR", "Croatia" ),
				new LookupEntry( "CU", "Cuba" ),
				new LookupEntry( "CY", "Cyprus" ),
				new LookupEntry( "CZ", "Czech Republic" ),
				new LookupEntry( "DK", "Denmark" ),
				new LookupEntry( null, "Diego Garcia" ),
				new LookupEntry( "DJ", "Djibouti" ),
				new LookupEntry( "EC", "Ecuador" ),
				new LookupEntry( "EG", "Egypt" ),
				new LookupEntry( "SV", "El Salvador" ),
				new LookupEntry( "ER", "Eritrea" ),
				new LookupEntry( "EE", "Estonia" ),
				new LookupEntry( "ET", "Ethiopia" ),
				new LookupEntry( "FO", "Faeroe Islands" ),
				new LookupEntry( "FJ", "Fiji Islands" ),
				new LookupEntry( "FI", "Finland" ),
				new LookupEntry( "FX", "France" ),
				new LookupEntry( null, "French Guiana" ),
				new LookupEntry( "PF", "French Polynesia" ),
				new LookupEntry( "GA", "Gabon Republic" ),
				new LookupEntry( "GM", "Gambia" ),
				new LookupEntry( "GE", "Georgia" ),
				new LookupEntry( "DE", "Germany" ),
				new LookupEntry( "GH", "Ghana" ),
				new LookupEntry( "GI", "Gibraltar" ),
				new LookupEntry( "GR", "Greece" ),
				new LookupEntry( "GL", "Greenland" ),
				new LookupEntry( "GP", "Guadeloupe" ),
				new LookupEntry( "GU", "Guam" ),
				new LookupEntry( null, "Guantanamo Bay" ),
				new LookupEntry( "GT", "Guatemala" ),
				new LookupEntry( "GW", "Guinea Bissau" ),
				new LookupEntry( "GN", "Guinea" ),
				new LookupEntry( "GY", "Guyana" ),
				new LookupEntry( "HT", "Haiti" ),
				new LookupEntry( "HN", "Honduras" ),
				new LookupEntry( "HK", "Hong Kong" ),
				new LookupEntry( "HU", "Hungary" ),
				new LookupEntry( "IS", "Iceland" ),
				new LookupEntry( "IN", "India" ),
				new LookupEntry( "ID", "Indonesia" ),
				new LookupEntry( "IR", "Iran" ),
				new LookupEntry( "IQ", "Iraq" ),
				new LookupEntry( "IE", "Ireland" ),
				new LookupEntry( "IL", "Israel" ),
				new LookupEntry( "IT", "Italy" ),
				new LookupEntry( "CI", "Ivory Coast" ),
				new LookupEntry( "JM", "Jamaica" ),
				new LookupEntry( "JP", "Japan" ),
				new LookupEntry( "JO", "Jordan" ),
				new LookupEntry( "KZ", "Kazakhstan" ),
				new LookupEntry( "KE", "Kenya" ),
				new LookupEntry( null, "Kirgizstan" ),
				new LookupEntry( "KW", "Kuwait" ),
				new LookupEntry( "LA", "Laos" ),
				new LookupEntry( "LV", "Latvia" ),
				new LookupEntry( "LB", "Lebanon" ),
				new LookupEntry( "LS", "Lesotho" ),
				new LookupEntry( "LR", "Liberia" ),
				new LookupEntry( "LY", "Libya" ),
				new LookupEntry( "LI", "Liechtenstein" ),
				new LookupEntry( "LT", "Lithuania" ),
				new LookupEntry( "LU", "Luxembourg" ),
				new LookupEntry( "MO", "Macao" ),
				new LookupEntry( "MK", "Macedonia" ),
				new LookupEntry( "MW", "Malawi" ),
				new LookupEntry( "MY", "Malaysia" ),
				new LookupEntry( "MV", "Maldives" ),
				new LookupEntry( "ML", "Mali" ),
				new LookupEntry( "MT", "Malta" ),
				new LookupEntry( "MH", "Marshall Islands" ),
				new LookupEntry( "MQ", "Martinique" ),
				new LookupEntry( "MR", "Mauritania" ),
				new LookupEntry( "MU", "Mauritius" ),
				new LookupEntry( "MX", "Mexico" ),
				new LookupEntry( "FM", "Micronesia" ),
				new LookupEntry( "MD", "Moldova" ),
				new LookupEntry( "MC", "Monaco" ),
				new LookupEntry( "MN", "Mongolia" ),
				new LookupEntry( null, "Montenegro" ),
				new LookupEntry( "MA", "Morocco" ),
				new LookupEntry( "MZ", "Mozambique" ),
				new LookupEntry( "MM", "Myanmar" ),
				new LookupEntry( "NA", "Namibia" ),
				new LookupEntry( "NR", "Nauru" ),
				new LookupEntry( "NP", "Nepal" ),
				new LookupEntry( "NL", "Netherlands" ),
				new LookupEntry( "AN", "Netherlands Antilles" ),
				new LookupEntry( "NC", "New Caledonia" ),
				new LookupEntry( "NZ", "New Zealand" ),
				new LookupEntry( "NI", "Nicaragua" ),
				new LookupEntry( "NE", "Niger Republic" ),
				new LookupEntry( "NG", "Nigeria" ),
				new LookupEntry( "KP", "North Korea" ),
				new LookupEntry( "NO", "Norway" ),
				new LookupEntry( "OM", "Oman" ),
				new LookupEntry( "PK", "Pakistan" ),
				new LookupEntry( "PA", "Panama, Rep. of" ),
				new LookupEntry( "PG", "Papua New Guinea" ),
				new LookupEntry( "PY", "Paraguay" ),
				new LookupEntry( "PE", "Peru" ),
				new LookupEntry( "PH", "Philippines" ),
				new LookupEntry( "PL", "Poland" ),
				new LookupEntry( "PT", "Portugal" ),
				new LookupEntry( "QA", "Qatar" ),
				new LookupEntry( "RE", "Reunion" ),
				new LookupEntry( "RO", "Romania" ),
				new LookupEntry( "RU", "Russia" ),
				new LookupEntry( "RW", "Rwanda" ),
				new LookupEntry( null, "Saipan" ),
				new LookupEntry( "SM", "San Marino" ),
				new LookupEntry( "SA", "Saudi Arabia" ),
				new LookupEntry( "SN", "Senegal Republic" ),
				new LookupEntry( null, "Serbia" ),
				new LookupEntry( "SC", "Seychelles" ),
				new LookupEntry( "SL", "Sierra Leone" ),
				new LookupEntry( "SG", "Singapore" ),
				new LookupEntry( "SK", "Slovakia" ),
				new LookupEntry( "SI", "Slovenia" ),
				new LookupEntry( "ZA", "South Africa" ),
				new LookupEntry( "KR", "South Korea" ),
				new LookupEntry( "ES", "Spain" ),
				new LookupEntry( "LK", "Sri Lanka" ),
				new LookupEntry( "SH", "St. Helena" ),
				new LookupEntry( "LC", "St. Lucia" ),
				new LookupEntry( "PM", "St. Pierre and Miquelon" ),
				new LookupEntry( "SD", "Sudan" ),
				new LookupEntry( "SR", "Suriname" ),
				new LookupEntry( "SZ", "Swaziland" ),
				new LookupEntry( "SE", "Sweden" ),
				new LookupEntry( "CH", "Switzerland" ),
				new LookupEntry( "SY", "Syria" ),
				new LookupEntry( "TJ", "Tadzhikistan" ),
				new LookupEntry( "TW", "Taiwan" ),
				new LookupEntry( "TZ", "Tanzania" ),
				new LookupEntry( "TH", "Thailand" ),
				new LookupEntry( "TT", "Tobago" ),
				new LookupEntry( "TG", "Togo" ),
				new LookupEntry( "TO", "Tonga Islands" ),
				new LookupEntry( "TT", "Trinidad" ),
				new LookupEntry( "TN", "Tunisia" ),
				new LookupEntry( "TR", "Turkey" ),
				new LookupEntry( "TM", "Turkmenistan" ),
				new LookupEntry( "UG", "Uganda" ),
				new LookupEntry( "UA", "Ukraine" ),
				new LookupEntry( "AE", "United Arab Emirates" ),
				new LookupEntry( "UK", "United Kingdom" ),
				new LookupEntry( "UY", "Uruguay" ),
				new LookupEntry( "UZ", "Uzbekistan" ),
				new LookupEntry( "VU", "Vanuatu" ),
				new LookupEntry( "VA", "Vatican City" ),
				new LookupEntry( "VE", "Venezuela" ),
				new LookupEntry( "VN", "Vietnam" ),
				new LookupEntry( "YE", "Yemen Arab Republic" ),
				new LookupEntry( "YU", "Yugoslavia" ),
				new LookupEntry( "ZR", "Zaire" ),
				new LookupEntry( "ZM", "Zambia" ),
				new LookupEntry( "ZW", "Zimbabwe" ),
			};
			// Same lookup rules as the state table, applied to the country list above.
			ConvertCode( lookup, DefaultCountryCode, ref country );
		}

		/// <summary>
		/// Keeps the carrier that the derived class names, e.g. ExportCarriers.UPS.
		/// </summary>
		public ExportOrdersProcess( ExportCarriers exportCarrier )
		{
			_exportCarrier				= exportCarrier;
		}
	}
	#endregion
	#region ExportUPSOrdersProcess - UPS Exported DAT File Export Process
	/// <summary>
	/// UPS format: supplies the column list and no custom conversion, so values are written as
	/// read, with only separator removal and trimming.
	/// </summary>
	public class ExportUPSOrdersProcess : ExportOrdersProcess
	{
		/// <summary>
		/// Ten columns in this order. Header titles and receiver paths differ: the Company column
		/// reads Name and Attention reads CompanyName. A header row reads
		/// "Company,Attention,Street,City,StateProv,PostalZipCode,Country,Phone,Fax,EmailAddress,"
		/// with the trailing separator.
		/// </summary>
		protected override ExportPropertyPair[] GetExportPairs()
		{
			ExportPropertyPair[]	pairs =	new ExportPropertyPair[]
			{
				new ExportPropertyPair( "Company", "Name" ),
				new ExportPropertyPair( "Attention", "CompanyName" ),
				new ExportPropertyPair( "Street", "Address.Address1" ),
				new ExportPropertyPair( "City", "Address.City" ),
				new ExportPropertyPair( "StateProv", "Address.State" ),
				new ExportPropertyPair( "PostalZipCode", "Address.Zip" ),
				new ExportPropertyPair( "Country", "Address.Country" ),
				new ExportPropertyPair( "Phone", "Phone" ),
				new ExportPropertyPair( "Fax", "Fax" ),
				new ExportPropertyPair( "EmailAddress", "EMail" ),
			};
			// A new array is built on each call, and ExportFields calls this once for every order
			// row.
			return pairs;
		}
		/// <summary>
		/// Fixes the carrier to UPS, so callers construct this process without arguments.
		/// </summary>
		public ExportUPSOrdersProcess() : base( ExportCarriers.UPS )
		{
		}
	}
	#endregion
	#endregion
}
