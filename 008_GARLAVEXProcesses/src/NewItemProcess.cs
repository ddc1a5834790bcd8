/*
 * Imports a catalog file of serialized products and saves each one, then passes the file to
 * ProcessUtils to be deleted or moved. Execute reads objects one at a time from a
 * CentralProductsDTO until it returns null, logs any exception, and reports success only if the
 * whole file was read without one.
 */
using System;
using System.IO;
using GARLAVEX.Platform;
using GARLAVEX.Platform.Data;

using GARLAVEX.DTOs;
using GARLAVEX.Entities;
using GARLAVEX.Platform.Framework;

namespace GARLAVEX.Processes
{
    /// <summary>
    /// Received when the system detects new items in the master catalog
    /// </summary>
    public class NewItemProcess : BusinessProcess
    {
        #region Object Construction
        public NewItemProcess()
        {
        }
        #endregion

        #region Operations
        public const string  FilePrefix = "NIP";

        public bool Execute(string inputFileName)
        {
            bool status = false;
            CentralProductsDTO dto = null;
            Product product = null;
            try
            {
                // The using block closes the stream before the finally step moves or deletes the
                // file, whether or not reading threw.
                using (FileStream fs = new FileStream(inputFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // deserialize the incoming product data
                    dto = new CentralProductsDTO();
                    dto.BeginDeserialization(fs);
                    // A null object ends the loop. Any other type fails the Product cast and fails
                    // the file, while products saved before that point stay saved.
                    do
                    {
                        product = (Product)dto.DeserializeNextObject();
                        if (product != null)
                        {
                            product.Save();
                        }
                    } while (product != null);
                }
                status = true;
            }
            catch (Exception e)
            {
                Logger.LogError(Logger.Logs.Process, "NewItemProcess.Execute()", null, this, e);
                status = false;
            }
            finally
            {
                // The DTO is still null only when the file could not be opened, so there is
                // nothing to end.
                if (dto != null) dto.EndDeserialization();
                // A null or empty file name makes this call throw ArgumentNullException from the
                // finally block.
                ProcessUtils.DeleteProcessedFile(inputFileName, status);
            }

            return status;
        }
        #endregion
    }
}
