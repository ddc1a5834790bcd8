/*
 * Implements IUpdateService on top of a web service proxy. CheckForUpdate reports true only when
 * the service's version string is newer than the given version, and RequestNewVersion starts a
 * process for an update page.
 */
using System;
using System.Diagnostics;

namespace GARLAVEX.Platform
{
    public class UpdateService : IUpdateService
    {
        public UpdateService()
        {
        }

        public bool CheckForUpdate(string product, Version version, out Version newVersion)
        {
            string strNewVersion;

            try
            {
                com.beldavex.www.Services serv = new com.beldavex.www.Services();
                strNewVersion = serv.ConnectorVersion();
            }
            catch
            {
                newVersion = null;
                return false;
            }

            // A malformed version string makes this constructor throw, outside the try.
            newVersion = new Version(strNewVersion);

            // Only a newer version than the current one is an update.
            if (version.CompareTo(newVersion) >= 0)
                return false;

            return true;
        }

        public bool RequestNewVersion(string product, Version newVersion)
        {
            Process.Start("http://www.updates.example/sba/update.aspx");
            return true;
        }

    }
}
