/*
 * Declares a class with only a parameterless constructor that does nothing.
 */
namespace GARLAVEX.Platform.DB {
	public class DBDatabaseBuilder {
		public DBDatabaseBuilder() {
		}
	}
}
