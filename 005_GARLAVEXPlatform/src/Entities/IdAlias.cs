/*
 * Links an alternate string name to an existing id through ParentId and Alias.
 */
namespace GARLAVEX.Platform.Entities
{
	 /// <summary>
	 /// Summary description for IdAlias.
	 /// </summary>
	 public class IdAlias : Entity
	 {
		  private GARLAVEX.Platform.BusinessTypes.BusinessId _parentId;
		  private GARLAVEX.Platform.BusinessTypes.BusinessString _alias;

		  public GARLAVEX.Platform.BusinessTypes.BusinessId ParentId { get { return _parentId; } set { _parentId = value; } }
		  public GARLAVEX.Platform.BusinessTypes.BusinessString Alias { get { return _alias; } set { _alias = value; } }
	
		  /// <summary>
		  /// Wraps both arguments in business types; the parameterless constructor leaves both
		  /// fields null.
		  /// </summary>
		  public IdAlias(int parentId,string alias)
		  {
				_parentId = new GARLAVEX.Platform.BusinessTypes.BusinessId(parentId);
				_alias = new GARLAVEX.Platform.BusinessTypes.BusinessString(alias);
		  }

		  public IdAlias()
		  {
		  }
	 }
}
