using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace GARLAVEX.Platform.IO
{
	/// <summary>
	/// A single m_Status is shared by every operation, so one instance should not run operations
	/// concurrently. The Confirm methods are the override points.
	/// </summary>
	public class FileIO
	{
		/// <summary>
		/// Set by LogError and reset to Success at the start of most operations; callers read
		/// failure from it.
		/// </summary>
		FSTATUS m_Status = FSTATUS.Success;

		const int MAX_COPY_RETRIES = 3;

		/// <summary>
		/// Search patterns passed to Directory.GetDirectories and Directory.GetFiles.
		/// </summary>
		private string m_PathMask = "*.*";
		private string m_FileMask = "*.*";

		/// <summary>
		/// Constructor
		/// </summary>
		public FileIO()
		{
		}

		#region Callable Confirms

		/// <summary>
		/// Base confirmation to copy a file. This base implementation always returns true.
		/// Override to receive the file about to be copied so the caller can confirm intention.
		/// NOTE: To prohibit copy, return false and call LogError() with an explanation.
		/// </summary>
		/// <param name="Target"></param>
		/// <returns></returns>
		public virtual bool ConfirmCopy(ref string Target)
		{
			return true;
		}

		/// <summary>
		/// Base confirmation to update a file. This base implementation always returns true.
		/// Override to receive the Source so the caller can confirm intention.
		/// NOTE: To prohibit update, return false and call LogError() with an explanation.
		/// </summary>
		/// <param name="Source"></param>
		/// <returns></returns>
		public virtual bool ConfirmUpdate(ref string Source)
		{
			return true;
		}

		/// <summary>
		/// Base confirmation to delete a file. This base implementation always returns true.
		/// Override to receive the Source so the caller can confirm intention.
		/// NOTE: To prohibit delete, return false and call LogError() with an explanation.
		/// </summary>
		/// <param name="Source"></param>
		/// <returns></returns>
		public virtual bool ConfirmDelete(ref string Source)
		{
			return true;
		}

		/// <summary>
		/// Confirm comparison of Source to Target. Overriding this will reveal the result of a Delta or
		/// Extra check between Source and Target.
		/// </summary>
		/// <param name="Source"></param>
		/// <param name="Target"></param>
		/// <param name="Extra">True if Source exists but Target doesn't</param>
		/// <param name="Delta">True if Target is different from Source</param>
		/// <returns></returns>
		public virtual bool ConfirmCompare(ref string Source, ref string Target, bool Extra, bool Delta)
		{
			return true;
		}

		#endregion

		#region Callable Operations

		/// <summary>
		/// Copy the Source path and any subdirectories to a Target path 
		/// (see FileCopy for details)
		/// </summary>
		/// <param name="Source">Source tree</param>
		/// <param name="Target">Target tree</param>
		/// <param name="CopySubdirs">True to copy subdirectories</param>
		/// <returns></returns>
		public bool XFileCopy(string Source, string Target, bool CopySubdirs)
		{
#region Copy File(s)
			string			srcPath;
			string			outPath;
			FSTATUS			failStatus = FSTATUS.Success;

			m_Status = FSTATUS.Success;

			Helpers.RemovePathDelimiter(ref Source);
			Helpers.RemovePathDelimiter(ref Target);
			
			// Default to a simple file copy if this is not a path
			if (!DoesPathExist(ref Source))
			{
				if (DoesFileExist(ref Source))
				{
					// For a single file, Target is used as the full destination file name; no name
					// is appended.
					return FileCopy(Source, Target, MAX_COPY_RETRIES);
				}
				// Neither file nor pathname
				LogError(FSTATUS.FailNoSource, ref Source);
				return false;
			}

			// Create the output directory structure if necessary
			MakeTree(Target);
			// Write each file in current directory
			Helpers.AddPathDelimiter(ref Target);
			// Write all the files below it
			try
			{
				// Write each file in the source directory (subdirs handled below)
				// Note: Cannot pass ref parameters into an iterated loop
				foreach (string parms in Directory.GetFiles(Source, m_FileMask))
				{
					srcPath = parms;
					SetEndNode(ref srcPath, ref Target, out outPath);
					if (!FileCopy(ref srcPath, ref outPath, MAX_COPY_RETRIES))
					{
						failStatus = m_Status;
					}
				}
				if (failStatus != FSTATUS.Success)
				{
					m_Status = failStatus;
				}
			}
			catch (DirectoryNotFoundException)
			{
				LogError(FSTATUS.FailNoSource, ref Target);
			}
			catch (ArgumentException)
			{
				LogError(FSTATUS.FailException, ref Target);
			}
#endregion

			// Copy all subdirectories
			// Do only next level, recursion handles subsets
			if (CopySubdirs && m_Status == FSTATUS.Success)
			{
				try
				{
					foreach(string parms in Directory.GetDirectories(Source, m_PathMask))
					{
						srcPath = parms;
						// A directory path from GetDirectories has no trailing delimiter, so its
						// last name is taken as the end node and mirrored under Target.
						SetEndNode(ref srcPath, ref Target, out outPath);
						if (!XFileCopy(srcPath, outPath, CopySubdirs))
						{
							failStatus = m_Status;
						}
					}
					if (failStatus != FSTATUS.Success)
					{
						m_Status = failStatus;
					}
				}
				catch
				{
					// Any failure enumerating subdirectories is logged without a path.
					LogError(FSTATUS.FailCopying);
				}
			}

			if (m_Status != FSTATUS.Success)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// You could do this more directly by simply using System.IO.File.Copy, but you would not benefit
		/// from the error listing and the use of the Confirm overrides.
		/// </summary>
		/// <param name="Source"></param>
		/// <param name="Target"></param>
		/// <param name="Retry"></param>
		/// <returns></returns>
		public bool FileCopy(string Source, string Target, int Retry)
		{
			return FileCopy(ref Source, ref Target, Retry);
		}
        /// <summary>
        /// Do the actual copy, with retries
        /// </summary>
        /// <param name="Source"></param>
        /// <param name="Target"></param>
        /// <param name="Retry"></param>
        /// <returns></returns>
        public bool FileCopy(ref string Source, ref string Target, int Retry)
		{
			// Each attempt, including each retry, resets m_Status first, so the value returned
			// reflects the last attempt only.
			m_Status = FSTATUS.Success;

			// Files are sometimes locked up by scans or local activities
			if (!DoFileCopy(ref Source, ref Target))
			{
				// Retries happen only when a failure was logged, and a missing Source is logged
				// too, so it is retried as well. With MAX_COPY_RETRIES = 3 the counts run 3, 2, 1,
				// 0, -1, giving up to five attempts and four one-second waits.
				if (m_Status != FSTATUS.Success && Retry >= 0)
				{
					// Give local copies or scans time to release this file
					System.Threading.Thread.Sleep(1000);
					// File.Copy with overwrite fails on a read-only target, so attributes are
					// cleared before the next attempt.
					MakeWritable(ref Target);
					FileCopy(ref Source, ref Target, Retry - 1);
				}
			}

			if (m_Status != FSTATUS.Success)
			{
				return false;
			}

			return true;
		}

        /// <summary>
        /// Real work done here, so retry loop can call again
        /// </summary>
        /// <param name="Source"></param>
        /// <param name="Target"></param>
        /// <returns></returns>
		public bool DoFileCopy(string Source, string Target)
		{
			return DoFileCopy(ref Source, ref Target);
		}
        /// <summary>
        /// Real work done here, so retry loop can call again
        /// Note: Uses by-reference parameters to speed up bulk copies
        /// </summary>
        /// <param name="Source"></param>
        /// <param name="Target"></param>
        /// <returns></returns>
		public bool DoFileCopy(ref string Source, ref string Target)
		{
			if (!DoesFileExist(ref Source))
			{
				LogError(FSTATUS.FailNoSource, ref Source);
			}
			else
			{
				try
				{
					if (!ConfirmCopy(ref Source))
					{
						// A copy declined by ConfirmCopy counts as success, so callers and the
						// retry loop do not treat it as a failure.
						return true;
					}
					File.Copy(Source, Target, true);
					// This keeps Target's LastWriteTime equal to Source's, because FileUpdate and
					// FileCompare judge files by LastWriteTime and length; afterwards a copied
					// file no longer reports as changed.
					TouchFile(ref Source, ref Target);
				}
				catch
				{
					LogError(FSTATUS.FailCopying, ref Source, ref Target);
				}
			}

			if (m_Status != FSTATUS.Success)
			{
				return false;
			}

			return true;
		}

        /// <summary>
        /// Rename a file
        /// </summary>
        /// <param name="Source"></param>
        /// <param name="Target"></param>
        /// <returns></returns>
		public bool Rename(string Source, string Target)
		{
			m_Status = FSTATUS.Success;
			try
			{
				File.Move(Source, Target);
			}
			catch (FileNotFoundException)
			{
				LogError(FSTATUS.FailNoSource, ref Source, ref Target);
			}
			catch (DirectoryNotFoundException)
			{
				LogError(FSTATUS.FailNoSource, ref Source, ref Target);
			}
			catch
			{
				LogError(FSTATUS.FailException, ref Source, ref Target);
			}

			if (m_Status != FSTATUS.Success)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Update a file
		/// </summary>
		/// <param name="Source"></param>
		/// <param name="Target"></param>
		/// <param name="CopyMissing"></param>
		/// <returns></returns>
		public bool FileUpdate(string Source, string Target, bool CopyMissing)
		{
            bool Result = true;

			m_Status = FSTATUS.Success;

			if (!ConfirmUpdate(ref Source))
			{
                // An update declined by ConfirmUpdate counts as success and leaves m_Status as
                // Success.
                return true;
			}

			FileInfo srcInfo = new FileInfo(Source);
			FileInfo outInfo = new FileInfo(Target);

            if (!CopyMissing && !outInfo.Exists)
            {
                return true;
            }

            // A missing Target reports a LastWriteTime in 1601, so the first test differs and
            // short-circuits before Length, which throws for a missing file.
            if ((srcInfo.LastWriteTime != outInfo.LastWriteTime) || (srcInfo.Length != outInfo.Length))
            {
                // Mismatch between Source and Target - update
                Result = FileCopy(ref Source, ref Target, MAX_COPY_RETRIES);
            }

            return Result;
		}

        public bool FileCompare(string Source, string Target, out bool Delta, out bool Extra)
        {
            Delta = false;
            Extra = false;

            if (File.Exists(Source) && !File.Exists(Target))
            {
                // Missing Target
                Extra = true;
            }
            else
            {
                FileInfo srcInfo = new FileInfo(Source);
                FileInfo dstInfo = new FileInfo(Target);

                if ((srcInfo.LastWriteTime != dstInfo.LastWriteTime) || ((int)srcInfo.Length != (int)dstInfo.Length))
                {
                    // Mismatch between Source and Target
                    Delta = true;
                }
            }

            // ConfirmCompare is consulted only when Extra or Delta is set. Both paths return true,
            // so XFileCompare counts every file that reaches here.
            if ((Extra || Delta) && ConfirmCompare(ref Source, ref Target, Extra, Delta))
            {
                return true;
            }

            return true;
        }

        public bool XFileCompare(string Source, string Target, ref int NumTotal, ref int NumDeltas, ref int NumExtras, bool CompareSubdirs)
        {
            bool FileDelta, FileExtra;
            string Item;
            string Dst;
            m_Status = FSTATUS.Success;

            Helpers.RemovePathDelimiter(ref Source);
            Helpers.RemovePathDelimiter(ref Target);

            // Counts cover only this tree; subdirectory totals are collected in locals and added,
            // because the recursive call zeroes its own arguments.
            NumExtras = NumDeltas = NumTotal = 0;

            // Nothing to compare if source directory doesn't exist
            if (!DoesPathExist(ref Source))
            {
                // A missing Source yields zero counts and success.
                return true;
            }

            // Update each file in the Source directory
            Helpers.AddPathDelimiter(ref Target);
            try
            {
                // Note: Cannot pass ref parameters into an iterated loop
                foreach (string parms in Directory.GetFiles(Source, m_FileMask))
                {
                    Item = parms;
                    SetEndNode(ref Item, ref Target, out Dst);
                    if (FileCompare(parms, Dst, out FileDelta, out FileExtra))
                    {
                        if (FileDelta)
                        {
                            NumDeltas++;
                        }
                        if (FileExtra)
                        {
                            NumExtras++;
                        }
                        NumTotal++;
                    }
                }
            }
            catch
            {
                LogError(FSTATUS.FailUpdating);
            }

            if (CompareSubdirs)
            {
                FSTATUS failStatus = m_Status;
                // Check each subdirectory too
                try
                {
                    foreach (string parms in Directory.GetDirectories(Source, m_PathMask))
                    {
                        Item = parms;
                        SetEndNode(ref Item, ref Target, out Dst);

                        int subTotal = 0, subDeltas = 0, subExtras = 0;
                        if (!XFileCompare(Item, Dst, ref subTotal, ref subDeltas, ref subExtras, CompareSubdirs))
                        {
                            failStatus = m_Status;
                        }
                        NumTotal += subTotal;
                        NumDeltas += subDeltas;
                        NumExtras += subExtras;
                    }
                }
                catch
                {
                    LogError(FSTATUS.FailUpdating);
                }
                if (failStatus != FSTATUS.Success)
                {
                    m_Status = failStatus;
                }
            }

            if (m_Status != FSTATUS.Success)
            {
                return false;
            }
            return true;
        }
        #endregion
		
		#region Utilties
		/// <summary>
		/// Determine the existence of a path
		/// </summary>
		/// <param name="Target"></param>
		/// <returns></returns>
		public bool DoesPathExist(ref string Target)
		{
			return Directory.Exists(Target);
		}

		public bool DoesFileExist(ref string Target)
		{
			return File.Exists(Target);
		}

		public void MakeWritable(ref string Target)
		{
			try
			{
				// Errors are ignored, e.g. when Target does not exist yet.
				File.SetAttributes(Target, FileAttributes.Normal);
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Create a path, if necessary
		/// </summary>
		/// <param name="Target"></param>
		/// <returns></returns>
		public bool MakeTree(string Target)
		{
			try
			{
				if (!Directory.Exists(Target))
				{
					Directory.CreateDirectory(Target);
				}
				// Succeeds when the directory already exists; any exception returns false.
				return true;
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Create a path (stripping the file name), if necessary
		/// </summary>
		/// <param name="Target"></param>
		/// <returns></returns>
		public bool MakeTree(string Target, bool StripFile)
		{
			string srcPath;

			// The file-name portion is always stripped before the directory is created.
			SplitDir(Target, out srcPath);
			return MakeTree(srcPath);
		}

		/// <summary>
		/// Get the size of a file
		/// </summary>
		/// <param name="Target"></param>
		/// <returns></returns>
		public int GetSize(ref string Target)
		{
			int Size;

			try
			{
				FileInfo fi = new FileInfo(Target);

				// Returns 0 for a missing file or on any error, the same as for an empty file.
				if (fi.Exists)
				{
					Size = (int)fi.Length;
					return Size;
				}
			}
			catch
			{
			}

			return 0;
		}

		public int CountNumFiles(ref string Target, bool CountSubdirs)
		{
			try
			{
				m_Status = FSTATUS.Success;
				
				// Counts files in Target, and in all its subdirectories when CountSubdirs is set,
				// that match the file mask; any failure returns 0.
				return Directory.GetFiles(Target, m_FileMask, CountSubdirs ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).Length;
			}
			catch
			{
			}
			return 0;
		}

		/// <summary>
		/// Make sure two files have the same LastWriteTime
		/// </summary>
		/// <param name="Source"></param>
		/// <param name="Target"></param>
		/// <returns></returns>
		public void TouchFile(ref string Source, ref string Target)
		{
			try
			{
				// Only use LastWriteTime, as LastAccessTime isn't necessary
				DateTime dtime = File.GetLastWriteTime(Source);
				File.SetLastWriteTime(Target, dtime);
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Rebuild a path from its directory and/or file portions
		/// </summary>
		/// <returns></returns>
		public void BuildPath(ref string Source, bool AddDir, bool AddFile)
		{
			string		srcPath,
						srcFile;
			SplitPath(Source, out srcPath, out srcFile);

			// With both flags false, Source becomes empty.
			Source = "";
			if (AddDir && srcPath.Length > 0)
			{
				Source += srcPath;
			}
			if (AddFile && srcFile.Length > 0)
			{
				Helpers.AddPathNode(ref Source, srcFile);
			}
		}
		
		/// <summary>
		/// Extract the directory (name) portion of a path
		/// </summary>
		/// <returns></returns>
		public void SplitDir(string Path, out string Dir)
		{
			string		File;
			SplitPath(Path, out Dir, out File);
		}

		/// <summary>
		/// Extract the file (name) portion of a path
		/// </summary>
		/// <returns></returns>
		public void SplitFile(string Path, out string File)
		{
			string		Dir;
			SplitPath(Path, out Dir, out File);
		}

		/// <summary>
		/// Extract the parts from a pathname.
		/// </summary>
		/// <param name="Path"></param>
		/// <param name="Dir"></param>
		/// <param name="File"></param>
		public void SplitPath(string Path, out string Dir, out string File)
		{
			int		len = Path.Length;

			// Extract file name from the end
			while (len>0)
			{
				char c = Path[len-1];

				if (c == '\\' ||
					c == '/' ||
					c == ':')
				{
					break;
				}
				len--;
			}
			Dir = Path.Substring(0, len);
			File = Path.Substring(len);
		}


		public void StripFile(ref string Target, ref string Pathname)
		{
			string srcFile;
			// Pathname receives the directory portion, including its trailing delimiter.
			SplitPath(Target, out Pathname, out srcFile);
			return;
		}


		public void SetPathMask(string Mask)
		{
			m_PathMask = Mask;
		}

		public void SetFileMask(string Mask)
		{
			m_FileMask = Mask;
		}
		#endregion

		#region Internal helpers

		/// <summary>
		/// Some combinations of source and target paths need the source file name added to the
		/// target path before a file copy can happen
		/// </summary>
		/// <param name="Source"></param>
		/// <param name="Target"></param>
		private void SetEndNode(ref string Source, ref string Target, out string NewTarget)
		{
			NewTarget = Target;
			SetEndNode(ref Source, ref NewTarget);
		}

		/// <summary>
		/// For in-place versions
		/// </summary>
		/// <param name="Source"></param>
		/// <param name="Target"></param>
		private void SetEndNode(ref string Source, ref string Target)
		{
			string	srcPath, srcFile;
			SplitPath(Source, out srcPath, out srcFile);
			Helpers.AddPathNode(ref Target, srcFile);
		}
		#endregion

		#region Error Handling
		/// <summary>
		/// Unlike the FSTATUS overloads, this one does not change m_Status.
		/// </summary>
		protected void LogError(string Message)
		{
			Logger.LogError(Logger.Logs.IO, Message);
		}

		protected void LogError(FSTATUS Status)
		{
			string sx="", sy="";
			LogError(Status, ref sx, ref sy);
		}
		protected void LogError(FSTATUS Status, ref string Source, string Exception)
		{
			string dummy = "";
			LogError(Status, ref Source, ref dummy, Exception);
		}
		protected void LogError(FSTATUS Status, ref string Source)
		{
			string dummy="";
			LogError(Status, ref Source, ref dummy);
		}
		protected void LogError(FSTATUS Status, ref string Source, ref string Target)
		{
			string dummy="";
			LogError(Status, ref Source, ref Target, dummy);
		}
		protected void LogError(FSTATUS Status, ref string Source, ref string Target, string Exception)
		{
			string	Msg;
			// Every overload below funnels here, so any logged error marks the instance as failed
			// until the next operation resets m_Status.
			m_Status = Status;
			Msg = string.Format("FileIO Error: {0} ", Status.ToString());
			// Target is shown only when Source is non-empty, e.g. "FileIO Error: FailCopying
			// (a.txt to b.txt) ".
			if (Source.Length > 0)
			{
				Msg += "(";
				Msg += Source;
				if (Target.Length > 0)
				{
					Msg += " to ";
					Msg += Target;
				}
				Msg += ") ";
			}
			if (Exception.Length > 0)
			{
				Msg += "\r\n";
				Msg += Exception;
			}
			Logger.LogError(Logger.Logs.IO, Msg);
		}
		#endregion

		#region XML read helpers
		/// <summary>
		/// Read an XML file and fill Values for all Fields,
		/// stopping at end of file or when Values.Length are read.
		/// Returns the number of non-null Values read.
		/// NOTE: Uses exact string comparison, so case matters, and namespaces need to be included for the key.
		/// Thus, the record to return the Products field would be found with Fields[] = "NAMESPACE.Products".
		/// The initial Values[] entries must be initialized to null (not ""!) if they are not used,
		/// to aid determining count.
		/// </summary>
		/// <param name="Pathname"></param>
		/// <param name="Fields"></param>
		/// <param name="Values"></param>
		/// <returns>Number of Values[] entries with a value</returns>
		public int ReadXMLValues(string Pathname, string[] Fields, ref object[] Values)
		{
			int count = 0;
			int keyIdx = -1;

			//Note: Case matters, prefix must be included
			XmlTextReader xmlReader = new XmlTextReader(Pathname);
			try
			{
				// External DTDs and entities are not resolved while reading.
				xmlReader.XmlResolver = null;
				//Count the values already present, so the scan ends when all values are retrieved
				for (int i=0; i<Values.Length; i++)
				{
					// Preset non-null entries count as already found, so the scan can end early once
					// the remaining fields are filled.
					if (Values[i] != null)
						count++;
				}
				// Scan the XML file
				while (xmlReader.Read())
				{
					switch (xmlReader.NodeType)
					{
						case XmlNodeType.Element:
						{
							// Match the name - once encountered, the next text will be returned too.
							for (int i=0; i<Values.Length; i++)
							{
								// Name includes any namespace prefix, e.g. "ns:Products". Fields must
								// be at least as long as Values.
								if (xmlReader.Name == Fields[i])
								{
									keyIdx = i;
									break;
								}
							}
							break;
						}
						case XmlNodeType.Text:
						{
							// Return the text
							if (keyIdx > -1)
							{
								// Only the first text node after a matching element is taken. A field
								// appearing twice overwrites its value and is counted again.
								Values[keyIdx] = xmlReader.Value;
								keyIdx = -1;
								count++;
							}
							break;
						}
						case XmlNodeType.EndElement:
						{
							// The file is scanned only to the end element at which every Values entry
							// has been counted.
							if (count == Values.Length)
								return count;
							break;
						}
					}
				}
				return count;
			}
			finally
			{
				xmlReader.Close();
			}
		}
		#endregion
		
		public enum FSTATUS
		{
			// Operation status
			Success,
			FailReading,
			FailCopying,
			FailWriting,
			FailCreating,
			FailUpdating,
			FailDeleting,
			FailRenaming,
			FailNoSource,
			FailAppending,
			FailException,
			FailRootDelete
		}
	}
}
