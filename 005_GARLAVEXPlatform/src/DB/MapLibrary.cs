/*
 * Loads database map definitions into a static ArrayList that every MapLibrary instance shares.
 * The definition file is read first from the common config path and then, only if it exists, from
 * the client config path, which is built on top of the common maps. Constructing with a reset flag
 * forces a reread. Otherwise the file is read only while nothing is loaded yet.
 */
using System.Collections;
using System.Xml.Serialization;
using GARLAVEX.Platform.Serialization;

namespace GARLAVEX.Platform.DB
{
	/// <summary>
	/// Serialized Database Map Library that generates an
	/// in-memory Map Library of DBMap structures/arrays.
	/// </summary>
	public class MapLibrary
	{ //Begin Class MapLibrary

		#region Public Instance Properties

		public ArrayList Maps { get {return _dbMaps;} }

		#endregion Public Instance Properties

		#region Constructors

		/// <summary>
		/// Chains with a false reset flag, so maps already loaded are reused even when this
		/// definition file differs.
		/// </summary>
		public MapLibrary(string definitionFile) : this(definitionFile, false) { _definitionFile = definitionFile; }
		public MapLibrary(string definitionFile, bool fResetConfigurations)
		{ //Begin ..ctor()
			_definitionFile = definitionFile;
			InitMapLibrary(fResetConfigurations);
		} //End ..ctor()

		#endregion Constructors

		#region Static Methods

		public static void InitMapLibrary(bool fResetConfigurations)
		{
			if (fResetConfigurations) { ReadMapConfigurations(); }
			else { OpenMapConfigurations(); }
		}

		public static void ReadMapConfigurations()
		{ //Begin ReadMapConfigurations()
			// Cleared first so BuildMaps starts from an empty set rather than merging into the
			// previous load.
			_dbMaps = null;

			string commonPath = GlobalRegistry.MachineConfig.CommonConfigPath + _definitionFile;
			MapConfiguration dbMapConfig = MapConfiguration.ReadMapConfiguration(commonPath);
			MapBuilder.BuildMaps(ref _dbMaps, dbMapConfig);

			string privatePath = GlobalRegistry.MachineConfig.ClientConfigPath + _definitionFile;
			if (System.IO.File.Exists(privatePath))
			{ 
				dbMapConfig = MapConfiguration.ReadMapConfiguration(privatePath);
				// The extra true argument builds the client file's maps into the list already
				// filled from the common file.
				MapBuilder.BuildMaps(ref _dbMaps, dbMapConfig, true);
			}
		} //End ReadMapConfigurations()

		protected static void OpenMapConfigurations()
		{ //Begin OpenMapConfigurations()
			// Lazy load: a second instance reuses the first load without touching the files.
			if (_dbMaps == null) { ReadMapConfigurations(); }
		} //End OpenMapConfigurations()

		#endregion Static Methods

		#region Public Utility Methods

		public string ViewMapStructures() { return MapBuilder.ViewMapStructures(_dbMaps); }

		#endregion Public Utility Methods

		#region Private Fields

		/// <summary>
		/// Both fields are static, so the latest constructor's file name and the last loaded maps
		/// apply to all instances.
		/// </summary>
		private static ArrayList _dbMaps = null;
		private static string _definitionFile = null;

		#endregion Private Fields
	} //End Class MapLibrary
} //End Namespace GARLAVEX.Platform.DB
