/*
 * Declares an internal factory delegate that returns a DBEntityMapper and can only be used inside
 * this assembly.
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.DB;
using GARLAVEX.Platform.Serialization;

namespace GARLAVEX.Platform 
{
  internal delegate DBEntityMapper EntityMapperFactory();
}
