/*
 * Holds a postal address as six strings and offers helpers to format, copy and compare it. Country
 * goes through StrUtil.ConvertCountry on every property set, including inside Copy, while the
 * five-argument constructor stores its values directly. Compare and Copy accept a null Address as
 * a value rather than an error.
 */
using System;

namespace GARLAVEX.Platform.Entities
{
	 /// <summary>
	 /// Summary description for Address.
	 /// </summary>
	 public class Address : Entity
	 {
		  private string _address1;
		  private string _address2;
		  private string _city;
		  private string _state;
		  private string _zip;
		  private string _country;

		  /// <summary>
		  /// XmlIgnore keeps XmlSerializer from reading or writing Value, whose getter and setter
		  /// both throw, so serializing an Address does not fail on it.
		  /// </summary>
		  [System.Xml.Serialization.XmlIgnore]
		  public string Value
		  {
				get { throw(new Exception("BusinessType - Value not valid in this context")); }
				set { throw(new Exception("BusinessType - Value not valid in this context")); }
		  }

		  public string Address1
		  {
				get { return _address1; }
				set { _address1 = value; }
		  }

		  public string Address2
		  {
				get { return _address2; }
				set { _address2 = value; }
		  }


		  public string City
		  {
				get { return _city; }
				set { _city = value; }
		  }

		  public string State
		  {
				get { return _state; }
				set { _state = value; }
		  }

		  public string Zip
		  {
				get { return _zip; }
				set { _zip = value; }
		  }

		  public string Country
		  {
				get { return _country; }
				// Every assignment passes through StrUtil.ConvertCountry, so the stored value may
				// differ from the one that was set.
				set { _country = StrUtil.ConvertCountry(value); }
		  }

		  public string Location
		  {
				get
				{
					 // Address2 and Country are left out; each part passes through
					 // StrUtil.SafeString, and StrUtil.AddTrailingSpace adds the separators
					 // between parts.
					 string result = StrUtil.SafeString(Address1);
					 result = StrUtil.AddTrailingSpace(result, ",");
					 result += StrUtil.SafeString(City);
					 result = StrUtil.AddTrailingSpace(result, ",");
					 result += StrUtil.SafeString(State);
					 result = StrUtil.AddTrailingSpace(result);
					 result += StrUtil.SafeString(Zip);
					 return result;
				}
		  }

		  public static Address Copy(Address addressFrom)
		  {
				// A null source yields null rather than an empty Address.
				Address myAddress = null;
				
				if (addressFrom != null)
				{
					 myAddress = new Address();
					 myAddress.Address1 = StrUtil.Copy(addressFrom.Address1);
					 myAddress.Address2 = StrUtil.Copy(addressFrom.Address2);
					 myAddress.City = StrUtil.Copy(addressFrom.City);
					 myAddress.State = StrUtil.Copy(addressFrom.State);
					 myAddress.Zip = StrUtil.Copy(addressFrom.Zip);
					 myAddress.Country = StrUtil.Copy(addressFrom.Country);
				}
				return myAddress;
		  }

		  public static bool Compare(Address address1, Address address2)
		  {
				// When both are present, fields are compared in order with StrUtil.Compare and the
				// first mismatch returns false; two nulls count as equal, and one null as
				// different.
				if (address1 != null && address2 != null)
				{
					if (!StrUtil.Compare(address1.Address1, address2.Address1))
						 return false;
					if (!StrUtil.Compare(address1.Address2, address2.Address2))
						 return false;
					if (!StrUtil.Compare(address1.City, address2.City))
						 return false;
					if (!StrUtil.Compare(address1.State, address2.State))
						 return false;
					if (!StrUtil.Compare(address1.Zip, address2.Zip))
						 return false;
					if (!StrUtil.Compare(address1.Country, address2.Country))
						 return false;
					return true; // not false, they are all the same
				}
				else
				{
					if (address1 == null && address2 == null)
						 return true;
					else
						 return false;
				}
		  }

		  /// <summary>
		  /// Constructor.
		  /// </summary>
		  public Address(string addressVal,string cityVal,string stateVal,string zipVal,string countryVal)
		  {
				// Values are stored as given, so Country skips ConvertCountry here, and Address2
				// starts as an empty string rather than null.
				_address1 = addressVal;
				_address2 = "";
				_city = cityVal;
				_state = stateVal;
				_zip = zipVal;
				_country = countryVal;
		  }

		  public Address()
		  {
		  }
	 }
}
