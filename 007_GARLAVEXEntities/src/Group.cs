/*
 * A named group with a description and a collection of membership entities. The constructor
 * creates the collection, so it starts empty rather than null.
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary description for Group.
	/// </summary>
	public class Group : GARLAVEX.Platform.Entity
	{
		#region Local Attributes
		private BusinessString			_name;
		private BusinessString			_description;
		private int						_numMembers;
		private EntityCollection		_memberships;	
		#endregion

		#region Public Properties
		public override BusinessString Name 
		{
			get { return _name; }
			set { _name = value; }
		}
		public BusinessString Description 
		{
			get { return _description; }
			set { _description = value; }
		}	
		public int NumMembers
		{
			// The getter counts the Memberships collection and returns 0 when that collection has
			// been set to null.
			get 
			{ 
				if (_memberships != null)
					return _memberships.Count;
				else
					return 0;
			}
			set { _numMembers = value; }
		}	
		public EntityCollection Memberships 
		{
			get { return _memberships; }
			set { _memberships = value; }
		}
		#endregion

		public Group() : base()
		{
			_memberships = new EntityCollection();
		}
	}
}
