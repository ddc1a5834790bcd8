/*
 * Disposes of a processed input file according to the machine configuration. On success the file
 * is deleted or moved to the success path. On failure a warning is logged first, then the file is
 * deleted or moved to the failed path. The private constructor leaves only the static method
 * usable.
 */
using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.DB;
using GARLAVEX.Platform.Framework;

namespace GARLAVEX.Processes
{
    public class ProcessUtils
    {
        private ProcessUtils()
        {
        }

        public static void DeleteProcessedFile(string file, bool success) 
        {
            // An empty name throws the same exception as null, before any configuration is read.
            if (file == null || file.Length == 0) {
                throw new ArgumentNullException("file");
            }
            
            if (success) {
                if (GlobalRegistry.MachineConfig.DeleteOnSuccess) {
                    GARLAVEX.Platform.IO.FileHandler.DeleteFile(file);
               	}
                else {
                    String path = GlobalRegistry.MachineConfig.SuccessPath;
                    GARLAVEX.Platform.IO.FileHandler.MoveFile(file, path, true);
                }
            }
            else {
            	string message = string.Format("Failure processing operation.  file {0}", file);
            	Logger.LogWarning(Logger.Logs.Process,"ProcessUtils.ProcessedFile()", null, null, message);            	
                    
                if (GlobalRegistry.MachineConfig.DeleteOnFailure) {
                    GARLAVEX.Platform.IO.FileHandler.DeleteFile(file);
               	}
                else {
                    String path = GlobalRegistry.MachineConfig.FailedPath;
                    GARLAVEX.Platform.IO.FileHandler.MoveFile(file, path, true);
                }
            }
        }
    }
}
