/*
 * Decides when a daily database backup is due, runs it, and prunes old backup files.
 * IsProcessReady returns true only when BackupHour is between 1 and 24, the current hour equals
 * BackupHour mod 24, and more than four hours have passed since Backup.log was last written.
 * Execute calls DBHelper.BackupDatabase and, only if that reports success, deletes at most one old
 * ".bck" file from the backup folder.
 */
using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.IO;
using GARLAVEX.Platform.Framework;


namespace GARLAVEX.Processes
{
	public class BackupProcess : BusinessProcess
	{
		/// <summary>
		/// Only files ending in this suffix are counted or deleted by RemoveOlderBackups; other
		/// files in the backup folder are left alone.
		/// </summary>
		private const string BackupFileSuffix = ".bck";

		/// <summary>
		/// Zero, negative and values above 24 disable backups; 24 is accepted and later wraps to
		/// hour 0.
		/// </summary>
		bool IsBackupEnabled()
		{
			int backupHour = GlobalRegistry.MachineConfig.BackupHour;

			return ( backupHour > 0 && backupHour <= 24 );
		}

		/// <summary>
		/// The log file's last write time stands in for the last backup time; with no log,
		/// Timeline.NullDate is returned and the four-hour gap check sees a large span.
		/// </summary>
		DateTime GetLastBackupLogDate()
		{
			string logFileName = GlobalRegistry.MachineConfig.LogPath + "Backup.log";
			if( false == System.IO.File.Exists( logFileName ) ) return Timeline.NullDate;
			return System.IO.File.GetLastWriteTime( logFileName );
		}


		/// <summary>
		/// Removes only the single oldest non-empty ".bck" file per call, and only when the count
		/// of such files exceeds BackupCount. With BackupCount 5 and six qualifying files, one is
		/// deleted; with eight, one is still deleted and the rest wait for later runs.
		/// </summary>
		void RemoveOlderBackups()
		{
			string sPath = GlobalRegistry.MachineConfig.BackupDatabasesPath;
			int iArchiveCount = GlobalRegistry.MachineConfig.BackupCount;

			if( System.IO.Directory.Exists( sPath ) )
			{
				string[] filenames = System.IO.Directory.GetFiles( sPath );
				// This first test counts every file in the folder, so it is only a cheap
				// pre-check; the real decision uses iCurrCount.
				if( filenames.Length > iArchiveCount )
				{
					int iCurrCount = 0;
					string oldestFileName = null;
					// Files stamped later than now can never be chosen as oldest.
					DateTime oldestDateTime = DateTime.Now; //Start it off with current time

					foreach( string fileName in filenames )
					{
						if( fileName != null && fileName.Length > 0 && fileName.EndsWith( BackupFileSuffix ) )
						{
							System.IO.FileInfo fileInfo = new System.IO.FileInfo( fileName );
							// Zero-length backups are neither counted nor eligible for deletion.
							if( fileInfo != null && fileInfo.Length > 0 )
							{
								if( fileInfo.LastWriteTime < oldestDateTime )
								{
									oldestFileName = fileName;
									oldestDateTime = fileInfo.LastWriteTime;
								}
								
								iCurrCount++;
							}
						}
					}

					if( iCurrCount > iArchiveCount && oldestFileName != null )
					{
						FileHandler.DeleteFile( oldestFileName );
					}
				}
			}

		}


		public override bool IsProcessReady()
		{
			if( !IsBackupEnabled() ) return false;


			// BackupHour 24 becomes 0, so the backup runs during the midnight hour.
			int hourToBackup = GlobalRegistry.MachineConfig.BackupHour % 24;
			DateTime now = DateTime.Now;
			DateTime lastBackupTime = GetLastBackupLogDate();

			// The four-hour gap keeps repeated polls within the same hour from starting a second
			// backup.
			if( now.Hour == hourToBackup && now.Subtract( lastBackupTime ).TotalHours > 4 )
			{
				return true;
			}

			return false;
		}

		public override void Execute()
		{
            string sFileName = null;
            if (DBHelper.BackupDatabase(ref sFileName))
            {
                RemoveOlderBackups();
            }
		}
	}
}
