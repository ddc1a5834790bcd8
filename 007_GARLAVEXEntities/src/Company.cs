/*
 * Holds a company's primary contact person and a contacts collection on top of the inherited party
 * data; both start null because the constructor sets neither.
 */
namespace GARLAVEX.Entities
{
	using GARLAVEX.Platform;
	using GARLAVEX.Platform.Entities;


	///<summary>
	/// Represents a company. Contains contacts.
	///</summary>
	public class Company : Party
	{
		private Person	_primaryContact;
		private EntityCollection _contacts;

		#region Properties

		public Person PrimaryContact
		{
			get { return this._primaryContact; }
			set { this._primaryContact = value;}
		}

		public EntityCollection Contacts
		{
			get { return this._contacts; }
			set { this._contacts = value;}
		}

		#endregion

		public Company() { }
	}
}
