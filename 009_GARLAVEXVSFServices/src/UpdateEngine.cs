/*
 * Finds, applies and finishes module updates for a solution. GetSolutionUpdates walks each module
 * group in the solution manifest. For every module with an update file mask, it searches three
 * central bin folders for setup files whose version text sorts after the module's last setup run,
 * and makes an UpdateRequest for each. BeginUpdates filters those requests by layer and
 * UpdateFlags, backs up the database and module files, copies the new files into place, and
 * records each setup file in a machine-level in-progress file. CompleteUpdates later reads that
 * file, runs each module admin's upgrade, and rolls back everything from the first failure on. The
 * in-progress file and the VSF status flag are shared state, kept in step by
 * SetModuleUpdateInProgress and ClearModuleUpdateInProgress.
 */
namespace GARLAVEX.VSF.Services
{
	#region namespace globals / shortcuts ...
	using System;
	using System.Collections;
	using System.Reflection;
	using System.IO;
	using System.Xml.Serialization;
	using System.EnterpriseServices;
	using System.EnterpriseServices.Internal;
	using GARLAVEX.Platform;
	using GARLAVEX.Platform.IO;
	#endregion

	/// <summary>
	/// One pending update: the module it targets, the central folder the setup file was found in,
	/// and the setup file path. Success and Message are filled in while updates are begun and are
	/// read back for the results log.
	/// </summary>
	public class UpdateRequest
	{
		public ModuleConfiguration Module;
		public string UpdatePath;
		public string UpdateSetupFile;
		/// <summary>
		/// Starts false and is set true when BeginModuleUpdate's copy loop finishes without an
		/// exception.
		/// </summary>
		public bool Success;
		public string Message;
		public UpdateRequest(ModuleConfiguration module, string updatePath, string updateSetupFile)
		{
			Module = module;
			UpdatePath = updatePath;
			UpdateSetupFile = updateSetupFile;
		}
	}

	/// <summary>
	/// Per-layer switches read by BeginUpdates. DoVSFUpdates covers Platform, Business and
	/// Connector modules, and DoContentUpdates covers Content and Solution modules.
	/// </summary>
	public class UpdateFlags
	{
		public bool	DoVSFUpdates;
		public bool DoVerticalUpdates;
		public bool DoCustomizationUpdates;
		public bool DoContentUpdates;

		/// <summary>
		/// Sets all four switches to the same value, so new UpdateFlags(true) allows every layer
		/// and single layers can then be turned off.
		/// </summary>
		public UpdateFlags(bool bInitialState)
		{
			DoVSFUpdates = bInitialState;
			DoVerticalUpdates = bInitialState;
			DoCustomizationUpdates = bInitialState;
			DoContentUpdates = bInitialState;
		}

	}

	/// <summary>
	/// Holds no fields. All state lives in the global registry, the in-progress file and the file
	/// system, so separate instances see the same pending work.
	/// </summary>
	public class UpdateEngine
	{
		#region Checking for Updates

		public UpdateEngine()
		{
		}

		/// <summary>
		/// Collects requests in a fixed group order: platform, business, vertical, connector,
		/// customization, then content. Order matters to BeginUpdates, whose refusal checks only
		/// see requests earlier in the list. Connector modules come after vertical ones here.
		/// </summary>
		public ArrayList GetSolutionUpdates()
		{
			SolutionManifest solutionManifest = GlobalRegistry.SolutionManifest;
			ArrayList updateList = new ArrayList();
			foreach(ModuleConfiguration moduleConfig in solutionManifest.VSFPlatformModules)
				this.GetModuleBinUpdates(moduleConfig, ref updateList);
			foreach(ModuleConfiguration moduleConfig in solutionManifest.VSFBusinessModules)
				this.GetModuleBinUpdates(moduleConfig, ref updateList);
			foreach(ModuleConfiguration moduleConfig in solutionManifest.VerticalModules)
				this.GetModuleBinUpdates(moduleConfig, ref updateList);
			foreach(ModuleConfiguration moduleConfig in solutionManifest.ConnectorModules)
				this.GetModuleBinUpdates(moduleConfig, ref updateList);
			foreach(ModuleConfiguration moduleConfig in solutionManifest.CustomizationModules)
				this.GetModuleBinUpdates(moduleConfig, ref updateList);
			foreach(ModuleConfiguration moduleConfig in solutionManifest.ContentModules)
				this.GetModuleBinUpdates(moduleConfig, ref updateList);

			return updateList;
		}

		/// <summary>
		/// Returns true when UpdatesInProgress.Load gives back an object for the machine-level
		/// in-progress file. That file is deleted once its last setup file is cleared.
		/// </summary>
		public static bool IsUpdateInProgress()
		{
			bool bInprogress = false;
			string checkPath = GlobalRegistry.MachineConfig.MachinePath + GlobalRegistry.UpdateInprogressFile;
			GARLAVEX.VSF.Services.UpdatesInProgress updateInprogress = GARLAVEX.VSF.Services.UpdatesInProgress.Load(checkPath);
			if(updateInprogress != null)
			{
				bInprogress = true;
			}
			return bInprogress;
		}
		#endregion Checking for Updates

		#region General Update Processing
		/// <summary>
		/// Handles requests in list order and returns how many were begun successfully. A Platform,
		/// Business or Connector request refused by the flags marks the VSF layers as failed, and
		/// that blocks every later Vertical and Customization request. A blocked Vertical request
		/// also blocks later Customization ones. Example: DoVSFUpdates false and DoVerticalUpdates
		/// true, with a platform request first, refuses the vertical request too. Content and
		/// Solution requests depend only on their own flag. Any exception is logged and rethrown,
		/// which stops the loop before the results log.
		/// </summary>
		public int BeginUpdates(ArrayList updateList, UpdateFlags flags)
		{
			int updateCount=0;
			bool bFailedVSFUpdate=false;
			bool bFailedVerticalUpdate=false;

			foreach(UpdateRequest updateRequest in updateList)
			{
				bool bDoUpdate=false;
				try
				{
					// Loaded before the layer check, so an unreadable setup file throws even for a
					// request that would be refused.
					ModuleUpgradeManifest updateManifest = ModuleUpgradeManifest.Load(updateRequest.UpdateSetupFile);
					switch(updateRequest.Module.Layer)
					{
						case VSFLayer.Platform:
						case VSFLayer.Business:
						case VSFLayer.Connector:
							bDoUpdate = flags.DoVSFUpdates;
							if(bDoUpdate==false)
							{
								bFailedVSFUpdate = true;
							}
							break;

						case VSFLayer.Vertical:
							if((flags.DoVerticalUpdates == true) && (bFailedVSFUpdate == false))
							{
								bDoUpdate = true;
							}
							else
							{
								bDoUpdate = false;
								bFailedVerticalUpdate = true;
							}
							break;
	
						case VSFLayer.Customization:
							if((flags.DoCustomizationUpdates==true) && (bFailedVSFUpdate==false) && (bFailedVerticalUpdate==false))
							{
								bDoUpdate = true;
							}
							else
							{
								bDoUpdate = false;
							}
							break;
	
						case VSFLayer.Content:
						case VSFLayer.Solution:
							bDoUpdate = flags.DoContentUpdates;
							break;

						default:
							// An unknown layer aborts the whole run instead of skipping only this
							// request.
							throw new Exception(String.Format("VSF Module Layer Not supported.  Layer={0}", updateRequest.Module.Layer.ToString()));

					}

					if(bDoUpdate)
					{
						if(BeginModuleUpdate(updateRequest, updateManifest))
						{
							updateCount += 1;
						}
						else
						{
							// BeginModuleUpdate returns false both when the update's version is
							// not newer and when copying failed. In both cases the setup file is
							// moved into a backup subfolder next to it.
							MoveUpdateFiles(updateRequest.UpdateSetupFile);
						}
					}
					else
					{
						// Refused requests keep Success false, so they show up in the results log
						// with this message.
						updateRequest.Success = false;
						updateRequest.Message = String.Format("Update was available but not configured to be performed");
					}
				}
				catch(Exception ex)
				{
					Logger.LogError(Logger.Logs.Exception, "UpdateEngine.BeginUpdates()", updateRequest.UpdateSetupFile, this, ex);
					throw ex;
				}
			}
			//check for update results
			string errMsg = String.Format("AutoUpdate BeginUpdates Results: Requested={0}, Successful={1}  ", updateList.Count, updateCount);
			// Appends one entry for every request whose Success is false, refused ones included,
			// after the requested and successful counts.
			foreach(UpdateRequest updateRequest in updateList)
			{
				if(!updateRequest.Success)
				{
					errMsg += String.Format("  Module:{0} - {1}", updateRequest.Module.Name, updateRequest.Message);
				}
			}
			Logger.LogNotice(Logger.Logs.Exception, "UpdateEngine.ApplyUpdates", "", this, errMsg);


			return updateCount;
		}

		/// <summary>
		/// Second phase, run after BeginUpdates has copied files. It goes through the setup files
		/// recorded in the in-progress file, in their stored order. Each one is upgraded through
		/// its module admin until one fails. That one and every later one are rolled back, and
		/// afterwards an exception carries the failure's message. Returns the number of completed
		/// upgrades, or 0 when there is no in-progress file.
		/// </summary>
		public int CompleteUpdates()
		{
			int updateCount=0;
			bool encounteredErr=false;
			string ctmError="";

			UpdatesInProgress updatesInProgress = GetModuleUpdatesInProgress();
			if((updatesInProgress != null) && (updatesInProgress.UpdateSetupFiles != null))
			{
				foreach(string manifestFile in updatesInProgress.UpdateSetupFiles)
				{
					// Loaded outside the try, so a manifest that cannot be read throws straight
					// out of CompleteUpdates without rolling anything back.
					ModuleUpgradeManifest manifest = ModuleUpgradeManifest.Load(manifestFile);
					if(encounteredErr == true)
					{
						this.RollbackModuleUpdate(manifest, manifestFile);
					}
					else
					{
						try
						{
							if(this.CompleteModuleUpdate(manifest, manifestFile))
							{
								updateCount += 1;
							}
							else
							{
								// Turns a false result into an exception, so it takes the same
								// rollback path as a thrown one.
								throw new Exception("");
							}
						}
						catch(Exception ex)
						{
							ctmError = String.Format("Unable to update module: {0} Any remaining updates will not be performed. {1}", manifest.ModuleName, ex.Message);
							this.RollbackModuleUpdate(manifest, manifestFile);
							encounteredErr = true;
						}
					}
				}

			}
			// Thrown only after every remaining setup file has been rolled back and cleared from
			// the in-progress list.
			if(ctmError != "")
			{
				throw new Exception(ctmError);
			}
			return updateCount;
		}

		#endregion General Update Processing

		#region Process Updates by Layer
		/// <summary>
		/// Modules with a null or empty mask never get updates. The same module is searched in the
		/// common, client and custom central bin folders, so one module can yield several requests.
		/// </summary>
		private void GetModuleBinUpdates(ModuleConfiguration moduleConfig, ref ArrayList updateList)
		{
			if(moduleConfig.UpdateFilemask != null)
			{
				if(moduleConfig.UpdateFilemask.Length > 0)
				{
					GetModuleUpdates(GlobalRegistry.MachineConfig.CentralCommonBinPath, moduleConfig, ref updateList);
					GetModuleUpdates(GlobalRegistry.MachineConfig.CentralClientBinPath, moduleConfig, ref updateList);
					GetModuleUpdates(GlobalRegistry.MachineConfig.CentralCustomBinPath, moduleConfig, ref updateList);
				}
			}
		}

		/// <summary>
		/// Keeps each found file whose version part, as taken by FileHandler.SplitFile, sorts after
		/// LastSetupRun under String.Compare. This is a text comparison, not a numeric one. With
		/// LastSetupRun "1.2", a version of "1.3" is added and "1.2" is not. A null LastSetupRun
		/// lets any non-null version through.
		/// </summary>
		private void GetModuleUpdates(string updatePath, ModuleConfiguration moduleConfig, ref ArrayList updateList)
		{
			string[] updateFiles = FileHandler.Search(updatePath, moduleConfig.UpdateFilemask);
			if((updateFiles != null) && (updateFiles.Length > 0))
			{
				string version;
				foreach(string updateFile in updateFiles)
				{
					if((updateFile != null) && (updateFile.Length > 0))
					{
						FileHandler.SplitFile(updateFile, out version);
						if(String.Compare(version, moduleConfig.LastSetupRun) > 0)
						{
							updateList.Add(new UpdateRequest(moduleConfig, updatePath, updateFile));
						}
					}
				}
			}
		}
		#endregion Process  Updates by Layer

		#region Individual Module Update Processing ...
		/// <summary>
		/// Returns false without changing anything when the installed admin assembly is as new as
		/// the update. Throws when the module is not installed. Otherwise it backs up the database
		/// and module files, marks the setup file as in progress, and copies the admin DLL and
		/// every manifest file into place. Failures during backup are outside the try and reach
		/// BeginUpdates, which rethrows them. A copy failure restores the files, clears the mark,
		/// and returns false with the error in Message.
		/// </summary>
		private bool BeginModuleUpdate(UpdateRequest updateRequest, ModuleUpgradeManifest manifest)
		{
			bool success=false;
			string updateSetupPath = updateRequest.UpdatePath;
			string strBackupFile=null;
			System.Reflection.AssemblyName newAdminAssembly=null;
			System.Reflection.Assembly existingAdminAssembly=null;
			updateRequest.Success = false;

			//**** skip this step and continue unless you can determin that version is current  ***
			// Read from the file without loading it: Mono hands back an assembly of the same name already loaded.
			newAdminAssembly = System.Reflection.AssemblyName.GetAssemblyName(updateRequest.UpdatePath + manifest.AdminDLL.Name);
			existingAdminAssembly = SolutionManifest.LoadModuleAssembly(updateRequest.Module);
			if(existingAdminAssembly == null)
			{
				string ermsg = String.Format("Update to update {0} Module.  The Module has not be installed yet.  Please run the Setup to install the module.", updateRequest.Module.Name);
				Logger.LogError(Logger.Logs.Exception, "UpdateEngine.UpdateModule()", updateRequest.Module.AdminAssemblyPath, null, ermsg);
				throw new Exception(ermsg);
			}
			if(existingAdminAssembly.GetName().Version >= newAdminAssembly.Version)
			{
				updateRequest.Message = String.Format("Current module is more recent than requested update. \n    Current={0}\n    Update={1}"
					, existingAdminAssembly.GetName().Version
					, newAdminAssembly.Version
					);
				return success;	//do no update
			}
			newAdminAssembly = null;
			existingAdminAssembly = null;

			//backup database for module
			DBHelper.BackupDatabase(ref strBackupFile);

			//backup module files if no exceptions occur
			this.BackupModuleFiles(updateRequest.Module, manifest, updateRequest.UpdateSetupFile);

			//copy over new Module dll, & files, but keep exceptions handled
			try
			{
				// Recorded before the first copy, so a run that stops mid-copy still leaves the
				// setup file listed for CompleteUpdates and for IsUpdateInProgress.
				this.SetModuleUpdateInProgress(updateRequest.UpdateSetupFile);
				this.InstallModuleAssembly(updateRequest, manifest.AdminDLL);
				foreach(ModuleFileDefinition item in manifest.ModuleFiles)
				{
					// DLL and EXE entries go through InstallModuleAssembly, which can also install
					// to the GAC. Other types go through InstallModuleFile, which has no GAC
					// branch.
					if(item.Type == ModuleFileType.DLL || item.Type == ModuleFileType.EXE)
					{
						this.InstallModuleAssembly(updateRequest, item);
					}
					else
					{
						this.InstallModuleFile(updateRequest, item);
					}
				}
				updateRequest.Success = true;
				success = true;
			}
			catch(Exception ex)
			{
				updateRequest.Message = String.Format("There was an error updating the module: {0}. \n\n{1}", updateRequest.Module.Name, ex.Message);
				this.RestoreModuleFiles(updateRequest.Module, manifest, updateRequest.UpdateSetupFile);
				ClearModuleUpdateInProgress(updateRequest.UpdateSetupFile);
			}
			return success;
		}

		/// <summary>
		/// Runs the module admin's UpgradeModule for a setup file whose files BeginModuleUpdate has
		/// already copied, then moves the setup file to the backup subfolder. The in-progress entry
		/// is cleared in the finally block whether or not the upgrade throws. Exceptions pass on to
		/// CompleteUpdates, which then rolls the module back.
		/// </summary>
		private bool CompleteModuleUpdate(ModuleUpgradeManifest manifest, string updateSetupFile)
		{
			bool success=false;
			ModuleConfiguration moduleConfig = GlobalRegistry.SolutionManifest.GetModuleConfig(manifest.ModuleName, manifest.Layer);
			try
			{
				ModuleAdmin moduleAdmin = SolutionManifest.GetModuleAdminFromAssembly(moduleConfig);
				if(moduleAdmin == null)
				{
					string ermsg = String.Format("Unable to load Module Admin {0}", moduleConfig.AdminAssemblyPath);
					throw new Exception(ermsg);
				}
				moduleAdmin.UpgradeModule(updateSetupFile, null);

				success = true;
				this.MoveUpdateFiles(updateSetupFile);
			}
			finally
			{
				ClearModuleUpdateInProgress(updateSetupFile);
			}
			return success;
		}

		/// <summary>
		/// Restores the module's backed-up files and always clears its in-progress entry. A restore
		/// failure is only logged, so CompleteUpdates keeps rolling back the remaining modules.
		/// </summary>
		private void RollbackModuleUpdate(ModuleUpgradeManifest manifest, string updateSetupFile)
		{
			ModuleConfiguration moduleConfig = GlobalRegistry.SolutionManifest.GetModuleConfig(manifest.ModuleName, manifest.Layer);
			try
			{
				try
				{
					RestoreModuleFiles(moduleConfig, manifest, updateSetupFile);
				}
				catch(Exception ex)
				{
					string ermsg = String.Format("Unable to rollback module changes for module: {0} UpdateSetupFile: {1}", manifest.ModuleName, updateSetupFile);
					Logger.LogError(Logger.Logs.Exception, "UpdateEngine.RollbackModuleUpdate()", ermsg, this, ex);
				}
			}
			finally
			{
				ClearModuleUpdateInProgress(updateSetupFile);
			}		
		}
		#endregion Individual Module Update Processing

		#region Copy Files Functionality
		/// <summary>
		/// Copies one file from the central update folder to its target. The target is the module's
		/// application folder, the local folder mapped from the central folder, or the GAC through
		/// Publish.GacInstall. An unsupported location does not throw; it only sets Success false
		/// and a message on the request.
		/// </summary>
		private void InstallModuleAssembly(UpdateRequest updateRequest, ModuleFileDefinition moduleFile)
		{
			string updateSetupPath = updateRequest.UpdatePath;
			Logger.LogNotice(Logger.Logs.Exception, "UpdateEngine.InstallModuleAssembly()", moduleFile.Name, this, "Installing updated assemblies...");
			string updateFile = updateRequest.UpdatePath + moduleFile.Name;

			if(moduleFile.Location == ModuleLocation.ApplicationPath)
			{
				File.Copy(updateFile, updateRequest.Module.ApplicationPath + moduleFile.Name, true);
			}
			else if(moduleFile.Location == ModuleLocation.GARLAVEXSolutions)
			{
				CopyFileToGARLAVEXSolutionsDir(updateFile, updateRequest.UpdatePath, moduleFile.Name);
			}
			else if(moduleFile.Location == ModuleLocation.GAC)
			{
				Publish publish = new Publish();
				publish.GacInstall(updateFile);
			}
			else
			{
				updateRequest.Success = false;
				updateRequest.Message = String.Format("Upgrade path in Upgrade Manifest not supported.  Module={0}, Path={1}", updateRequest.Module.Name
					, moduleFile.Location);
			}
		}
		/// <summary>
		/// The admin assembly and application-folder files are moved aside to their name plus
		/// ".UPD", so Mod.dll becomes Mod.dll.UPD and any older backup is deleted first. The
		/// originals are gone until the install copies new ones. Files for the solutions location
		/// are copied into a per-module folder under BackupModulesPath. GAC entries are not backed
		/// up.
		/// </summary>
		private void BackupModuleFiles(ModuleConfiguration module, ModuleUpgradeManifest manifest, string updateSetupFile)
		{
			string srcFile;
			string destFile;

			//prepare directory for backed up files
			string backupPath = GlobalRegistry.MachineConfig.BackupModulesPath + module.Name + @"\";
			FileHandler.CreateDirectory(backupPath);

			//backup admin assembly
			if(module.AdminLocation != ModuleLocation.GAC)
			{
				destFile = this.BuildBackupFileName(module.AdminAssemblyPath);
				File.Delete(destFile);
				File.Move(module.AdminAssemblyPath, destFile);
			}
			//backup module files
			foreach(ModuleFileDefinition item in manifest.ModuleFiles)
			{
				switch(item.Location)
				{
					case ModuleLocation.ApplicationPath:
						srcFile = module.ApplicationPath + item.Name;
						destFile = this.BuildBackupFileName(srcFile);
						File.Delete(destFile);
						File.Move(srcFile, destFile);
						break;
					case ModuleLocation.GARLAVEXSolutions:
						string updatePath, filename;
						// The local folder comes from the setup file's own folder, not from the
						// request's UpdatePath.
						FileHandler.SplitPath(updateSetupFile, out updatePath, out filename);
						updatePath = GetLocalPathFromCentralPath(updatePath);
						srcFile = updatePath + item.Name;
						File.Copy(srcFile, backupPath + item.Name, true);
						break;
					case ModuleLocation.GAC:
						//ignore:
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Reverses BackupModuleFiles by copying instead of moving, so the .UPD files and
		/// per-module copies stay in place after a restore.
		/// </summary>
		private void RestoreModuleFiles(ModuleConfiguration module, ModuleUpgradeManifest manifest, string updateSetupFile)
		{
			string srcFile;
			string destFile;
			string backupPath = GlobalRegistry.MachineConfig.BackupModulesPath + module.Name + @"\";

			//restore admin assembly
			if(module.AdminLocation != ModuleLocation.GAC)
			{
				destFile = this.BuildBackupFileName(module.AdminAssemblyPath);
				File.Copy(destFile, module.AdminAssemblyPath, true);
			}
			//restore module files
			foreach(ModuleFileDefinition item in manifest.ModuleFiles)
			{
				switch(item.Location)
				{
					case ModuleLocation.ApplicationPath:
						destFile = module.ApplicationPath + item.Name;
						srcFile = this.BuildBackupFileName(destFile);
						File.Copy(srcFile, destFile, true);
						break;
					case ModuleLocation.GARLAVEXSolutions:
						string updatePath, filename;
						FileHandler.SplitPath(updateSetupFile, out updatePath, out filename);
						updatePath = GetLocalPathFromCentralPath(updatePath);
						destFile = updatePath + @"\" + item.Name;
						File.Copy(backupPath + item.Name, destFile, true);
						break;
					case ModuleLocation.GAC:
						//ignore:
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Moves a setup file into a "backup" subfolder beside it, replacing any file of the same
		/// name there. Used for updates that are done and for ones that were not applied.
		/// </summary>
		private void MoveUpdateFiles(string updateSetupFile)
		{
			string srcPath;
			string srcFilename;
			FileHandler.SplitPath(updateSetupFile, out srcPath, out srcFilename);
			string destPath = srcPath + "backup";
			FileHandler.CreateDirectory(destPath);
			destPath = destPath + @"\" + srcFilename;

			File.Delete(destPath);
			File.Move(updateSetupFile, destPath);
		}

		/// <summary>
		/// Counterpart of InstallModuleAssembly for non-assembly files, with no GAC case. Here the
		/// central folder and file name are joined with a backslash.
		/// </summary>
		private void InstallModuleFile(UpdateRequest updateRequest, ModuleFileDefinition moduleFile)
		{
			string updateSetupPath = updateRequest.UpdatePath;
			Logger.LogNotice(Logger.Logs.Exception, "UpdateEngine.InstallModuleFile()", moduleFile.Name, this, "");
			string updateFile = updateRequest.UpdatePath + @"\" + moduleFile.Name;

			if(moduleFile.Location == ModuleLocation.ApplicationPath)
			{
				File.Copy(updateFile, updateRequest.Module.ApplicationPath + moduleFile.Name, true);
			}
			else if(moduleFile.Location == ModuleLocation.GARLAVEXSolutions)
			{
				CopyFileToGARLAVEXSolutionsDir(updateFile, updateRequest.UpdatePath, moduleFile.Name);
			}
			else
			{
				updateRequest.Success = false;
				updateRequest.Message = String.Format("Upgrade path in Upgrade Manifest not supported.  Module={0}, Path={1}", updateRequest.Module.Name
					, moduleFile.Location);
			}
		}

		/// <summary>
		/// Copies into the local folder that matches the central folder the file came from,
		/// overwriting any existing file. A central folder with no local match is logged and
		/// throws.
		/// </summary>
		private static void CopyFileToGARLAVEXSolutionsDir(string srcFile, string centralPath, string moduleFilename)
		{
			string destFile = GetLocalPathFromCentralPath(centralPath);
			if(destFile == null)
			{
				string ermsg = "Central update path is not valid";
				Logger.LogNotice(Logger.Logs.Exception, "UpdateEngine.CopyFileToGARLAVEXSolutionsDir()", srcFile, null, ermsg);
				throw new Exception(ermsg);
			}
			destFile = destFile + moduleFilename;

			File.Copy(srcFile, destFile, true);
		}

		/// <summary>
		/// Maps each of six central folders to a local one by exact string equality, so a path that
		/// differs in case or trailing separator gives null. All three central bin folders map to
		/// MachineBinPath, and the custom config folder maps to MachineConfigPath.
		/// </summary>
		private static string GetLocalPathFromCentralPath(string centralUpdatePath)
		{
			if(centralUpdatePath == GlobalRegistry.MachineConfig.CentralCommonConfigPath)
			{
				return GlobalRegistry.MachineConfig.CommonConfigPath;
			}
			if(centralUpdatePath == GlobalRegistry.MachineConfig.CentralClientConfigPath)
			{
				return GlobalRegistry.MachineConfig.ClientConfigPath;
			}
			if(centralUpdatePath == GlobalRegistry.MachineConfig.CentralCustomConfigPath)
			{
				return GlobalRegistry.MachineConfig.MachineConfigPath;
			}
			if(centralUpdatePath == GlobalRegistry.MachineConfig.CentralCommonBinPath)
			{
				return GlobalRegistry.MachineConfig.MachineBinPath;
			}
			if(centralUpdatePath == GlobalRegistry.MachineConfig.CentralClientBinPath)
			{
				return GlobalRegistry.MachineConfig.MachineBinPath;
			}
			if(centralUpdatePath == GlobalRegistry.MachineConfig.CentralCustomBinPath)
			{
				return GlobalRegistry.MachineConfig.MachineBinPath;
			}
			return null;
		}

		private UpdatesInProgress GetModuleUpdatesInProgress()
		{
			string checkPath = GlobalRegistry.MachineConfig.MachinePath + GlobalRegistry.UpdateInprogressFile;
			UpdatesInProgress updatesInprogress = UpdatesInProgress.Load(checkPath);

			return updatesInprogress;
		}

		/// <summary>
		/// Sets the VSF status flag first, then appends the setup file to the in-progress list. A
		/// new list is started when no in-progress file loads.
		/// </summary>
		private void SetModuleUpdateInProgress(string updateSetupFile)
		{
			VSFStatus vsfStatus = new VSFStatus();
			vsfStatus.Load();
			vsfStatus.UpdateInProgress = true;
			vsfStatus.Save();

			string checkPath = GlobalRegistry.MachineConfig.MachinePath + GlobalRegistry.UpdateInprogressFile;
			UpdatesInProgress updatesInProgress = UpdatesInProgress.Load(checkPath);
			if(updatesInProgress == null)
			{
				updatesInProgress = new UpdatesInProgress();
			}
			updatesInProgress.UpdateSetupFiles.Add(updateSetupFile);
			updatesInProgress.Save(checkPath);
		}

		/// <summary>
		/// Removes one setup file from the list and does nothing when no in-progress file loads.
		/// When none are left, it clears the status flag and deletes the file, so
		/// IsUpdateInProgress then returns false.
		/// </summary>
		private void ClearModuleUpdateInProgress(string updateSetupFile)
		{
			string checkPath = GlobalRegistry.MachineConfig.MachinePath + GlobalRegistry.UpdateInprogressFile;
			UpdatesInProgress updatesInProgress = UpdatesInProgress.Load(checkPath);
			if(updatesInProgress != null)
			{
				updatesInProgress.UpdateSetupFiles.Remove(updateSetupFile);
				if(updatesInProgress.UpdateSetupFiles.Count == 0)
				{
					VSFStatus vsfStatus = new VSFStatus();
					vsfStatus.Load();
					vsfStatus.UpdateInProgress = false;
					vsfStatus.Save();

					File.Delete(checkPath);
				}
				else
				{
					updatesInProgress.Save(checkPath);
				}
			}
		}

		/// <summary>
		/// Shared by backup and restore, so both find the same file: the full name plus ".UPD".
		/// </summary>
		private string BuildBackupFileName(string fileName)
		{
			return fileName + ".UPD";
		}
		#endregion Copy Files Functionality

	}
}
