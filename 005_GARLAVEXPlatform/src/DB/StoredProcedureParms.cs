/*
 * Declares where a stored-procedure parameter's value comes from and whether it is in or out.
 */
namespace GARLAVEX.Platform.DB
{
  #region Stored Parameter Enumerations
  
  public enum ParameterTypes
  {
    Null,
    Constant,
    Field,
    Property
  }

  public enum StoredParmDirection
  {
    In,
    Out
  }

  #endregion
}
