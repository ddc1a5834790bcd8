using GARLAVEX.Platform;

namespace GARLAVEX.Platform.Entities
{
	 /// <summary>
	 /// ConfigData: is used for configuration data (e.g. settings) that clients may need to save locally
	 /// </summary>
	 public class ConfigData: Entity
	 {
		  /// <summary>
		  /// static constructor
		  ///		Gets config from database							
		  ///		requires valid connection								
		  /// </summary>
		  public static ConfigData GetConfig(string guid)
		  {
				ConfigData retVal = new ConfigData();
				// Returns null when no row matches the guid, so callers must check before use.
				if (retVal.LoadByExternalId("Guid",guid))
					 return retVal;
				return null;
		  }

		  /// <summary>
		  /// static constructor
		  ///		Saves configuration data to the database
		  ///		requires valid connection
		  ///		if config isn't in db, it is added, otherwise it is saved
		  /// </summary>
		  public static void SaveConfig(string guid, string value)
		  {
				ConfigData retVal = new ConfigData();
				// The load result is ignored on purpose: when nothing is found the new object is
				// filled in and Save adds it, otherwise the loaded row is updated.
				retVal.LoadByExternalId("Guid",guid);
				retVal.Guid = guid;
				retVal.Value = value;
				retVal.Save();
		  }


		  public string Guid;
		  public string Value;

	 }

}
