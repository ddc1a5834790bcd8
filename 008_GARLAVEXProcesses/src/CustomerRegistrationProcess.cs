/*
 * Imports customer records from input queue files whose names start with "CRP". Each file is
 * opened read-only, and Customer objects are deserialized one at a time and saved until the stream
 * yields null. ProcessUtils.DeleteProcessedFile is then called with a flag that tells whether the
 * file was processed without error. An exception in one file is rethrown, so the files after it in
 * the batch are not processed on that run.
 */
using System;
using System.IO;
using GARLAVEX.Platform;
using GARLAVEX.Platform.IO;
using GARLAVEX.Platform.Framework;

using GARLAVEX.Entities;
using GARLAVEX.DTOs;

namespace GARLAVEX.Processes
{
	public class CustomerRegistrationProcess : BusinessProcess
	{
		public const string FilePrefix = "CRP";

		public CustomerRegistrationProcess()
		{
		}

		string[] BuildFileList()
		{
			string inDir = GlobalRegistry.MachineConfig.InQueue;

			string[] inFiles = System.IO.Directory.GetFiles( inDir, FilePrefix + "*.*" );
			return inFiles;
		}

		public override void Execute()
		{
			string[] inFiles = BuildFileList();

			foreach( string fileName in inFiles )
			{
				Execute( fileName );
			}
		}

		public void Execute( string inputFileName )
		{
			bool success = true;
			try
			{
				using(FileStream fs = new FileStream( inputFileName, FileMode.Open, FileAccess.Read, FileShare.Read ))
				{
					CustomerRegistrationDTO dto = new CustomerRegistrationDTO();
					dto.BeginDeserialization( fs );
					Customer entity = null;
					// The loop stops at the first null object; customers saved before a later
					// failure stay saved.
					do
					{
						entity = (Customer)dto.DeserializeNextObject();
						if( entity != null )
						{
							entity.Save();
						}
					} while( entity != null );
				}
			}
			catch( Exception )
			{
				success = false;
				throw;
			}
			finally
			{
				// Runs on both success and failure; the flag is false only when an exception
				// escaped the read or save loop.
				ProcessUtils.DeleteProcessedFile( inputFileName, success );
			}
		}
	}
}
