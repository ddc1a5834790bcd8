using System.Security.Permissions;

namespace GARLAVEX.Platform.DB 
{
	/// <summary>
	/// DBBuildableTable provides is-a class that defines a buildable Database Table. 
    /// Versus the plain old 'pre-existing' base DBTable type.
	/// </summary>
	public class DBBuildableTable : DBTable
	{
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tableName">The name of the table</param>
        /// <param name="fieldCount">The expected number of elements in the field</param>
        public DBBuildableTable(string tableName, int fieldCount)
			: base(tableName, fieldCount) 
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tableName">The name of the table</param>
        /// <param name="Values">The array of DBField objects</param>
        public DBBuildableTable(string tableName, params object[] Values)
              : base(tableName, Values) 
        {
        }
	}
}
