/*
 * Loads stored procedure definitions from a file in the common config folder and, if present, a
 * file of the same name in the client config folder, then hands the built list to
 * StoredProcBuilder to create the procedures or show their create queries. The list and file name
 * are static, so every instance shares them. Each constructor stores the file name before loading,
 * because both read paths depend on it.
 */
using System.IO;
using System.Collections;

namespace GARLAVEX.Platform.DB
{
	public class ProcLibrary
    {
        #region Class Data
        /// <summary>
        /// A null value means nothing is loaded yet, which OpenStoredProcConfigurations checks.
        /// </summary>
        static private ArrayList _dbStoredProcs = null;
        /// <summary>
        /// Each constructor call overwrites this for every instance.
        /// </summary>
        static private string _definitionFile = null;
        #endregion Class Data

        #region Class Methods / Properties

        #region Public Properties

        public System.Collections.ArrayList StoredProcs
        {
            get
            {
                return _dbStoredProcs;
            }
        }
        #endregion Public Properties

        #region Initialization Methods
        
        /// <summary>
        /// Called on construction to initialize the Database Library
        /// </summary>
        /// <param name="definitionFile">The Configuration File that 
        /// represents the Database Configuration</param>
        public ProcLibrary(string definitionFile) : this(definitionFile, false)
        {
        }

        public ProcLibrary(string definitionFile, bool fResetConfigurations)
        {
            _definitionFile = definitionFile;

            InitProcLibrary(fResetConfigurations);
        }


        /// <summary>
        /// Open/Refresh the Stored Procedure Library
        /// </summary>
        /// <param name="fResetConfigurations">Whether to reread the 
        /// StoredProcConfiguration</param>
        public static void InitProcLibrary(bool fResetConfigurations)
        {
            if(fResetConfigurations)
                ReadStoredProcConfigurations();
            else
                OpenStoredProcConfigurations();
        }

        /// <summary>
        /// Reads StoredProcConfiguration from file.
        /// </summary>
        public static void ReadStoredProcConfigurations()
        {
            // Cleared first so BuildStoredProcs starts from nothing; it receives the field by ref
            // and may assign it.
            _dbStoredProcs = null;

            string pathCommFile = GlobalRegistry.MachineConfig.CommonConfigPath + _definitionFile;
            StoredProcConfiguration oStoredProcConfiguration = StoredProcConfiguration.ReadStoredProcConfiguration(pathCommFile);
            DBStoredProc.BuildStoredProcs(ref _dbStoredProcs, oStoredProcConfiguration);
            // The client file is optional; when it exists its entries are built into the same list
            // after the common ones, with the extra true argument.
            string pathClientFile = GlobalRegistry.MachineConfig.ClientConfigPath + _definitionFile;
            if (File.Exists(pathClientFile))
            {
                oStoredProcConfiguration = StoredProcConfiguration.ReadStoredProcConfiguration(pathClientFile);
                DBStoredProc.BuildStoredProcs(ref _dbStoredProcs, oStoredProcConfiguration, true);  
            }
        }

        protected static void OpenStoredProcConfigurations()
        {
            // Reads only on first use, so a later instance built with a different file name still
            // gets the list already loaded unless it asks for a reset.
            if (_dbStoredProcs == null)
                ReadStoredProcConfigurations();
        }

        #endregion Initialization Methods

        #region Public Database Methods
        public bool CreateStoredProcedures()
        {
            // Uses whatever list is loaded when this is called.
            return StoredProcBuilder.CreateStoredProcedures(_dbStoredProcs);
        }

        public string ViewCreateStoredProcQueries()
        {
            return StoredProcBuilder.ViewCreateStoredProcQueries(_dbStoredProcs);
        }
        #endregion Public Database Methods

        #endregion Class Methods / Properties

    }// End of class
}
