/*
 * A TypeSpecificMap that adds no fields, only the inherited account ids.
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Entities;

namespace GARLAVEX.Entities
{
		public class SimpleAccountMap : TypeSpecificMap
		{
				public SimpleAccountMap()
				{
				}
		}
}
