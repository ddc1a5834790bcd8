using System;

namespace GARLAVEX.Platform.DB 
{	
	/// <summary>
	/// DBConfig provides data to help populate Tables and Providers in the database.
	/// </summary>
    public class DBConfig
    {
        /// <summary>
        /// Sync types - sync type of tables to drop
        /// </summary>
        public enum DataSyncType {Partial, Full};

        /// <summary>
        /// Default Constructor
        /// </summary>
        public DBConfig()
        {
        }

        /// <summary>
        /// The Product Database Connection String
        /// Note that until we get to a single deploy, this will change via sync
        /// </summary>
        public string ConnectionString
        {
            get
            {
                // This value is fixed in code, so every DBConfig instance returns the same server,
                // catalog and credentials.
                string ps = "Data Source=dbserver.example; Initial Catalog= DevStore; uid=<user>; pwd=<password>;";
                return ps;
            }
        }
    }
}
