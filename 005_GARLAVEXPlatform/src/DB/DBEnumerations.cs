/*
 * Declares the values that classify database mapping: where a table comes from, a field's data
 * type, a column's constraint, and which way a field or component is transferred. It also declares
 * a callback type that returns a DBEntityMapper.
 */
using System;

namespace GARLAVEX.Platform.DB
{
  #region Table and Mapping Enumerations

  public enum TableTypes
  {
    None,
    RMS,
    GARLAVEX
  }

  public enum FieldTypes
  {
    Null,
    Boolean,
    String,
    Text,
    Int,
    Byte,
    Short,
    Long,
    Key,
    Float,
    Double,
    Money,
    Date,
    Time,
    Guid,
    Image
  }

  public enum ConstraintTypes
  {
    None,
    Null,
    NotNull,
    Identity,
    IdentityNotNull
  }

  public enum FieldDirections
  {
    Both,
    ToField,
    ToProperty,
    FieldParameter
  }

  public enum ComponentDirections
  {
    Both,
    Load,
    Save
  }

  #endregion

  #region Mapping Callbacks

  public delegate DBEntityMapper CreateMapperCallback();

  #endregion
}
