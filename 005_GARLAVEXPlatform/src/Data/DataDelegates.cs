/*
 * Declares the callback signature that returns a DTO when one is needed.
 */
namespace GARLAVEX.Platform.Data
{
  public delegate DTO CreateDTOCallback();
}
