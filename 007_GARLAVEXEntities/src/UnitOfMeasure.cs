/*
 * Declares UnitOfMeasure as an Entity with no members of its own.
 */
namespace GARLAVEX.Entities {
    public class UnitOfMeasure : GARLAVEX.Platform.Entity{
	}
	
}
