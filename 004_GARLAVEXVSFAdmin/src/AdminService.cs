using System;
using System.Collections;
using System.ComponentModel;
using System.ServiceProcess;
using System.Configuration.Install;

// References to VSF types
using GARLAVEX.VSF.Services;

namespace GARLAVEX.VSF.Admin
{
	/// <summary>
	/// Windows service that checks for and applies solution updates.
	/// </summary>
	public class AdminService : System.ServiceProcess.ServiceBase
	{
		private System.Timers.Timer _mainTimer;
		private System.IO.FileSystemWatcher _fileSystemWatcher;
		private string _stopFile = "";
		private bool _shutdown = false;
		private bool _isStartup = true;
    
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AdminService()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// The timer built in InitializeComponent is replaced here, so the Enabled setting made
			// there does not carry over; this timer only runs once OnStart starts it. 300000 ms is
			// 5 minutes.
			_mainTimer = new System.Timers.Timer(5*60*1000); // Every 5 mins
			_mainTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.ServiceTimer_Tick);
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}



		/// <summary>
		/// The main entry point for the process
		/// </summary>
		static void Main()
		{
			Platform.Logger.Log(Platform.Logger.Logs.Console, "AdminService.Main()", "", null, "Getting ready to run...");
			 
			System.ServiceProcess.ServiceBase[] ServicesToRun;

			ServicesToRun = new System.ServiceProcess.ServiceBase[] { new AdminService() };

			System.ServiceProcess.ServiceBase.Run(ServicesToRun);
		}
		#region Service Implementation

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._mainTimer = new System.Timers.Timer();
			this._fileSystemWatcher = new System.IO.FileSystemWatcher();
			((System.ComponentModel.ISupportInitialize)(this._mainTimer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._fileSystemWatcher)).BeginInit();
			// 
			// _mainTimer
			// 
			this._mainTimer.Enabled = true;
			// 
			// _fileSystemWatcher
			// 
			GARLAVEX.Platform.IO.FileHandler.CreateDirectory(GARLAVEX.Platform.GlobalRegistry.MachineConfig.CentralPath);
			this._fileSystemWatcher.Path = GARLAVEX.Platform.GlobalRegistry.MachineConfig.CentralPath.Replace('\\', System.IO.Path.DirectorySeparatorChar);
			this._fileSystemWatcher.Filter = GARLAVEX.Platform.GlobalRegistry.ServiceWakeFile;
			this._fileSystemWatcher.NotifyFilter = ((System.IO.NotifyFilters)((System.IO.NotifyFilters.CreationTime | System.IO.NotifyFilters.LastWrite | System.IO.NotifyFilters.FileName)));
			this._fileSystemWatcher.Changed += new System.IO.FileSystemEventHandler(this.OnHitFile);
			this._fileSystemWatcher.Created += new System.IO.FileSystemEventHandler(this.OnHitFile);
			this._fileSystemWatcher.EnableRaisingEvents = true;
			// 
			// AdminService
			// 
			this.ServiceName = "VSFAdminService";
			((System.ComponentModel.ISupportInitialize)(this._mainTimer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._fileSystemWatcher)).EndInit();

			// remove any leftover StopFile
			_stopFile = GARLAVEX.Platform.GlobalRegistry.MachineConfig.CentralPath + GARLAVEX.Platform.GlobalRegistry.ServiceStopFile;
			System.IO.File.Delete(_stopFile);
		}

		private void ServiceTimer_Tick(object sender, System.Timers.ElapsedEventArgs e)
		{
			DoProcessing(true); // Timer initiated
		}

		private void OnHitFile(object source, System.IO.FileSystemEventArgs e)
		{
			DoProcessing(false); // file watch initiated
		}


		/// <summary>
		/// Runs on a timer or file change. Sees if updates need to be run.
		/// </summary>
		private void DoProcessing(bool timed )
		{
			string message;
			try
			{
				// check if this a shut down request
				if(_shutdown == true)
				{
					return; // already shutting down, skip
				}

				// All business processing is done synch
				// This is so we can dynamically shutdown and 
				// restart the service...
				lock(this)
				{
					// check if need to do startup things
					if( _isStartup == true) 
					{
						// Runs once, on the first pass after start, before any new update is
						// checked, so an interrupted update is finished first.
						CompleteUpdatesInProgress();
						
						_isStartup = false;
					}

					// Check for a sentinel file that will shutdown 
					// the service for safety's sake
					if( System.IO.File.Exists(_stopFile) == true)
					{
						ShutdownService();
					}
					else
					{
						// Just go ahead work as normal
						try
						{
							// The timer is stopped while work runs so a slow update does not queue
							// further ticks; finally restarts it even when an exception escapes.
							_mainTimer.Stop();
						
							// do regularly scheduled functions
							// these can be done on any main routine tick
							if (timed == true)
							{ 
								// Chores run only on timer ticks; a wake file only triggers the
								// update check.
								DoAdminChores(timed);
							}
							DoSystemUpdates(timed);

						}
						catch
						{
							throw;
						}
						finally
						{
							_mainTimer.Start();
						}
					}
				}
			}
			// NOTE: catch in this part of the timer loop because we don't want
			// exceptions to cause errors in the machinery itself ...
			catch (Exception err) 
			{
				message = string.Format("Unhandled exception caught by the Admin Service. e={0}", err.Message);
				GARLAVEX.Platform.Logger.LogError(GARLAVEX.Platform.Logger.Logs.UpdateEngine, "DoProcessing()", "", this, message);
			}
		}

		private void DoAdminChores( bool timed )
		{
		}

		private void DoSystemUpdates( bool timed)
		{
			int numUpdatesToApply;
			
			// Check to see if an update is being performed by another service
			if (UpdateEngine.IsUpdateInProgress() == true)
			{
				Platform.Logger.LogNotice(GARLAVEX.Platform.Logger.Logs.UpdateEngine, "DoSystemUpdates()", "", this, "Existing update is already in progress.  So DoSystemUpdates will be skipped.");
				return;
			}

			if (timed == false) // running after a file change
			{
				Platform.Logger.LogNotice(GARLAVEX.Platform.Logger.Logs.UpdateEngine, "DoSystemUpdates()", "", this, "Checking for updates");
			} 

			try
			{
				// Reset before reading updates so that a changed solution manifest and settings
				// are picked up on each pass.
				Platform.GlobalRegistry.Reset();
				UpdateEngine updateEngine = new UpdateEngine();
				ArrayList updates = updateEngine.GetSolutionUpdates();

				if (updates.Count > 0)
				{
					// Use the auto update settings to control application of automatic daily updates
					// that can differentiate between system update time or content
					Platform.AutoUpdateSettings autoUpdateSettings = Platform.GlobalRegistry.SolutionManifest.AutoUpdateSettings;
					// All flags start false; each kind of update is enabled only inside its
					// configured hour.
					UpdateFlags updateFlags = new UpdateFlags(false);
					if (this.TimeToApply(autoUpdateSettings.SoftwareUpdateTime) == true) 
					{
						updateFlags.DoVSFUpdates = autoUpdateSettings.UpdateVSFSystem;
                        updateFlags.DoVerticalUpdates = autoUpdateSettings.UpdateVerticalModules;
					}
					if (this.TimeToApply(autoUpdateSettings.ContentUpdateTime) == true) 
					{
						updateFlags.DoCustomizationUpdates = autoUpdateSettings.UpdateCustomizations;
						updateFlags.DoContentUpdates = autoUpdateSettings.UpdateContent;
					}

					// Apply all the updates
					// returns the number of updates to apply
					numUpdatesToApply = updateEngine.BeginUpdates(updates, updateFlags);
					// A positive count means updates were started; the service stops itself, and
					// CompleteUpdatesInProgress finishes them on its next start.
					if(numUpdatesToApply > 0)
					{
						RestartService();
					}
				}
				else
				{
					if (timed == false) // running after a file change
					{
						Platform.Logger.LogNotice(GARLAVEX.Platform.Logger.Logs.UpdateEngine, "DoSystemUpdates()", "", this, "No updates found.");
					}
				}
			}
			catch(Exception ex)
			{
				Platform.Logger.LogError(GARLAVEX.Platform.Logger.Logs.UpdateEngine, "DoSystemUpdates()", "", this, ex);
				// Rethrown after logging so DoProcessing records it as unhandled as well.
				throw ex;
			}
		}

		private void CompleteUpdatesInProgress()
		{
			// Before actually starting the service 
			// check to see if a solution update is in process
			// and have that completed if so...
			if (UpdateEngine.IsUpdateInProgress() == true) 
			{
				Platform.Logger.Log(Platform.Logger.Logs.UpdateEngine, "AdminService.Main()", "", null, "Completing System Update...");
				UpdateEngine engine = new UpdateEngine();
				try
				{
					engine.CompleteUpdates();
					Platform.Logger.Log(Platform.Logger.Logs.UpdateEngine, "AdminService.Main()", "", null, "System Update Complete.");
				}
				catch (Exception ex)
				{
					string message = string.Format("There was an error attempting to update the solution. {0}", ex.Message);
					Platform.Logger.LogError(GARLAVEX.Platform.Logger.Logs.UpdateEngine, "AdminService.Main()", "", this, message);
				}
			}

		}

		/// <summary>
		/// This determines if the update time is the current
		/// one hour slot.
		/// </summary>
		/// <param name="updateTimeSetting">An integer that indicates the hour of the day when updates are to applied</param>
		/// <returns></returns>
		private bool TimeToApply( int updateTimeSetting )
		{
			bool timeToApply = false;

			// A setting of 0 means apply on every pass. Otherwise the setting is the hour plus
			// one: a setting of 3 matches while DateTime.Now.Hour is 2, from 02:00 to 02:59.
			if(updateTimeSetting == 0)
			{
				timeToApply = true;
			}
			else if(updateTimeSetting == DateTime.Now.Hour+1)
			{
				timeToApply = true;
			}

			return timeToApply;
		}

		private void ShutdownService()
		{
			// Guards against asking the service controller to stop more than once.
			if (_shutdown == false)
			{
				ServiceController controller = new ServiceController();
				controller.ServiceName = this.ServiceName;
				controller.Stop();
				_shutdown = true;
			}
		}

		private void RestartService()
		{
			ServiceController controller = new ServiceController();
			controller.ServiceName = this.ServiceName;
			controller.Stop();
			// Sets the same flag as ShutdownService, so no further passes run while the stop takes
			// effect.
			_shutdown = true;
		}
		protected override void OnStart(string[] args)
		{
			GARLAVEX.Platform.Logger.Log(GARLAVEX.Platform.Logger.Logs.Console, "OnStart()", "", this, "Starting...");
			// set up our main timer that just keeps the service 
			// heartbeat going
			_mainTimer.AutoReset = true;
			_mainTimer.Enabled = true;
			_mainTimer.Start();
		}
 
		protected override void OnStop()
		{
			// Turning off AutoReset and Enabled keeps the timer from firing again during shutdown.
			_mainTimer.AutoReset = false;
			_mainTimer.Enabled = false;
		}
 
		protected override void OnPause()
		{
			_mainTimer.Stop();
		}
 
		protected override void OnContinue()
		{
			_mainTimer.Start();
		}
#endregion // Service Implementation
	}
}
