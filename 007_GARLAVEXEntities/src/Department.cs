using System.Xml.Serialization;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// <c>Department</c> goes hand in hand with the <c>Category</c> entity.
	/// Using Departments and Categories allows a grouped/structured view of inventory.
	/// Each group or category contains other child categories
	/// as well as inventory.
	/// </summary>
	public class Department : Entity
	{		
		
		/// <summary>
		/// Top-level counterpart of a Category with no parent; its Name and Code are read back into
		/// that category on load.
		/// </summary>
		public Department(){}

		private BusinessString name;
		public override BusinessString Name
		{   
			set
			{
				name = value;
			}

			get
			{
				return name;
			}
		}
		#region EntitySync specific methods
		
		BusinessString code;
		/// <summary>
		/// Copied into and out of Category.Code during sync, and reused when a department is turned
		/// into a department category.
		/// </summary>
		public BusinessString Code
		{
			set{ code = value;}
			get{ return code;}
		}
		
		#endregion
	}
}
