/*
 * Contract for asking whether a product has a newer version than the given one and requesting that
 * version.
 */
using System;

namespace GARLAVEX.Platform
{
  public interface IUpdateService
  {
    bool CheckForUpdate(String product, Version version, out Version newVersion);

    bool RequestNewVersion(String product, Version newVersion);
  }
}
