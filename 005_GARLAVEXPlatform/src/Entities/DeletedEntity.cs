/*
 * Records that an entity was deleted, keyed by the entity's type name in Name, and counts, lists
 * or purges those records by type. CreateFromEntity builds the record from a live entity; the
 * instance methods go through EntityMapper with "Name" as the column, so the string passed to them
 * must match the short type name stored at creation.
 */
using System;

namespace GARLAVEX.Platform.Entities
{
	 /// <summary>
	 /// Summary description for DeletedEntity.
	 /// </summary>
	 public class DeletedEntity : Entity
	 {
		  private GARLAVEX.Platform.BusinessTypes.BusinessId _uniqueId;
		  private GARLAVEX.Platform.BusinessTypes.BusinessString _name;

		  public GARLAVEX.Platform.BusinessTypes.BusinessId UniqueId 
		  { 
				get { return _uniqueId; } 
				set { _uniqueId = value; } 
		  }

		  public override GARLAVEX.Platform.BusinessTypes.BusinessString Name 
		  { 
				get { return _name; }
				set { _name = value; }
		  }

		  /// <summary>
		  /// pseudo-entity properties for table that I couldn't think of other names for
		  /// </summary>
		  public GARLAVEX.Platform.BusinessTypes.BusinessId GroupId;
		  public GARLAVEX.Platform.BusinessTypes.BusinessString MemberGlobalId;
		  public GARLAVEX.Platform.BusinessTypes.BusinessId MemberGarlavexId;

		  public static DeletedEntity CreateFromEntity(Entity entity)
		  {
				DeletedEntity retVal = new DeletedEntity();
				// GetType().Name is the class name without its namespace, e.g. "Address" for
				// GARLAVEX.Platform.Entities.Address; this is the value the Name queries below
				// match.
				retVal.Name = new GARLAVEX.Platform.BusinessTypes.BusinessString(entity.GetType().Name);
				retVal.Id = entity.Id;
				retVal.GarlavexId = entity.GarlavexId;
				retVal.GlobalId = GARLAVEX.Platform.BusinessTypes.BusinessString.Copy(entity.GlobalId);
				return retVal;
		  }

		  public int GetNumDeleted(string strEntityType)
		  {
				return EntityMapper.GetCount("Name",strEntityType);
		  }

		  public System.Collections.ArrayList GetDeletedEntities(string strEntityType)
		  {
				return EntityMapper.Search("Name",strEntityType);
		  }

		  public System.Collections.ArrayList GetDeletedEntities(string strEntityType, string orderByProp)
		  {
				return EntityMapper.Search("Name",strEntityType,orderByProp);
		  }

		  public void DeleteAll(string strEntityType)
		  {
				// An empty type name deletes nothing; single quotes are doubled so that a name
				// containing one stays inside the SQL string literal.
				if (strEntityType.Length > 0)
				{
					 string strSql = string.Format("Delete from garlavex_DeletedEntity where Name='{0}'", strEntityType.Replace("'", "''"));
					 EntityMapper.PerformNonQuery(strSql);
				}
		  }
	 }
}
