/*
 * Holds the name, code and owning department id of one department category; Category.Save creates
 * one for a category with a parent, and Category.LoadDetails reads back its name and code.
 */
using System.Xml.Serialization;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// A category within a department.
	/// </summary>
	public class DepartmentCategory : Entity
	{
		private BusinessString _name;
		private BusinessString _code;
		private BusinessId departmentId;

		public BusinessId DepartmentId
		{
			set { departmentId = value; }
			get { return departmentId; }
		}
		
		public override BusinessString Name
		{
			set{ _name = value; }
			get{ return _name;}
		}

		public BusinessString Code
		{
			set{ _code = value; }
			get{ return _code;}
		}
	}
}
