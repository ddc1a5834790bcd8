using System;
using System.IO;

namespace GARLAVEX.Platform.IO
{
    public class FileHandler
    {
        private const string Backslash = "\\";
        private const string Forwardslash = "/";
        private const string DefaultSuffix = ".xml";
        
        protected static void AppendPathSeparator(ref String path)
        {
            if (path != null && path.Length > 0)
            {
                //append only if a backslash doesn't exist
                if (!path.EndsWith(Backslash) && !path.EndsWith(Forwardslash))
                {
                    path += Backslash;
                }
            }
        }

        public static String[] Search(String strPath, String fileMask)
        {
            DirectoryInfo dirs = new DirectoryInfo(strPath);
            if (!dirs.Exists)
            {
                string strError = String.Format("Directory {0} does not exist!", strPath);
                Logger.LogError(Logger.Logs.IO, "FileHandler.Search()", "DirectoryInfo", null, strError);
                return null;
            }

            FileInfo[] files;
            if (fileMask != null && fileMask.Length > 0)
            {
                files = dirs.GetFiles(fileMask);
            }
            else
            {
                files = dirs.GetFiles();
            }

            if (files.Length < 1)
            {
                string strError = String.Format("No files in Directory {0} exist.", strPath);
                Logger.Log(Logger.Logs.IO, "FileHandler.Search()", "GetFiles", null, strError);
                return null;
            }

            string[] filesFound = new string[files.Length];
            int i = 0;
            foreach (FileInfo file in files)
            {
                string strLog = String.Format("File {0} in Directory {1} is found.", file.Name, strPath);
                Logger.Log(Logger.Logs.IO, "FileHandler.Search()", "FileInfo", null, strLog);
                filesFound[i++] = file.FullName;
            }
            return filesFound;
        }

        private static int _seed = 0;
        public static string BuildUniqueFileName( String path, String prefix, String extension )
        {
            // Create a random number class so that every call will be different since 
            // resolution is milliseconds and we might get duplicate file names otherwise.
            Random rand = new Random(++_seed);
            
            String strFile;
            int rnd = rand.Next();
            
            if( path == null )
            {
                strFile =
                    ( String ) String.Format
                    (
                    "{0}_{1}_{2}_{3}_{4}_{5}_{6}_{7}.{8}",
                    prefix,  
                    ( DateTime.Now.Month ).ToString(),
                    ( DateTime.Now.Day ).ToString(),
                    ( DateTime.Now.Hour ).ToString(),
                    ( DateTime.Now.Minute ).ToString(),
                    ( DateTime.Now.Second ).ToString(),
                    ( DateTime.Now.Millisecond ).ToString(),
                    rnd.ToString(),
                    extension
                    );
            }
            else
            {
                strFile =
                    ( String ) String.Format
                    (
                    "{0}{1}_{2}_{3}_{4}_{5}_{6}_{7}_{8}.{9}",
                    path,
                    prefix,  
                    ( DateTime.Now.Month ).ToString(),
                    ( DateTime.Now.Day ).ToString(),
                    ( DateTime.Now.Hour ).ToString(),
                    ( DateTime.Now.Minute ).ToString(),
                    ( DateTime.Now.Second ).ToString(),
                    ( DateTime.Now.Millisecond ).ToString(),
                    rnd.ToString(),
                    extension
                    );
            }
            return strFile; 
        }

        public static bool SelectUniqueFileName(String strDirectory, string strFile, out string uniqueFile)
        {
            uniqueFile = null;
            if (strDirectory == null || strDirectory.Length < 1)
            {
                string strError = String.Format("Directory {0} incorrect.", strDirectory == null ? "{NullDirectory}" : strDirectory);
                Logger.LogError(Logger.Logs.IO, "FileHandler.SelectUniqueFileName()", null, null, strError);
                return false;
            }
            if (strFile == null || strFile.Length <= DefaultSuffix.Length)
            {
                string strError = String.Format("File {0} incorrect.", strFile == null ? "{NullFile}" : strFile);
                Logger.LogError(Logger.Logs.IO, "FileHandler.SelectUniqueFileName()", null, null, strError);
                return false;
            }

            string strNewDir = strDirectory;
            FileHandler.AppendPathSeparator(ref strNewDir);
            int i = 1;
            bool fRetry = true;
            string strNewFile;

            string strPostfix;
            string strFilename = strFile;
            if (strFile.Length <= DefaultSuffix.Length)
            {
                strPostfix = DefaultSuffix;
            }
            else
            {
                int dot = strFile.LastIndexOf('.');
                int size = dot >= 0 ? dot : strFile.Length;
                strFilename = strFile.Substring(0, size);
                strPostfix = strFile.Substring(size);
            }


            while (fRetry)
            {
                strNewFile = String.Format("{0}{1}{2}{3}", strNewDir, strFilename, i, strPostfix);
                if (File.Exists(strNewFile))
                {
                    i++;
                }
                else
                {
                    fRetry = false;
                    uniqueFile = strNewFile;
                    return true;
                }
            }
            return false;
        }

        public static bool SplitFile(String path, out string file)
        {
            file = null;
            if (path == null || path.Length < 0)
                return false;

            // split on backslash so we're not path sensitive.
            string[] splitVals = path.Split(Backslash[0], Forwardslash[0]);
            if (splitVals == null || splitVals.Length < 1)
            {
                return false;
            }

            int len = splitVals.Length;
            file = splitVals[len - 1];
            return true;
        }

        /// <summary>
        /// Add abiity to return the file extension.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="fileBase"></param>
        /// <param name="fileExtension"></param>
        /// <returns></returns>
        public static bool SplitFile(String path, out string fileBase, out string fileExtension)
        {
            fileBase = null;
            fileExtension = "";
            if (path == null || path.Length < 0)
                return false;

            // split on backslash so we're not path sensitive.
            string[] splitVals = path.Split(Backslash[0], Forwardslash[0]);
            if (splitVals == null || splitVals.Length < 1)
            {
                return false;
            }

            int len = splitVals.Length;
            fileBase = splitVals[len - 1];
            string splitter = ".";
            string[] splitValsFile = fileBase.Split(splitter.ToCharArray());
            if (splitValsFile.Length == 2)
            {
                fileBase = splitValsFile[0];
                fileExtension = splitValsFile[1];
            }
            return true;
        }
        
        /// <summary>
        /// Splits given path in to directory and file. So if c:\dljghng\dfdsf.xml is given,
        /// it returns c:\dljghng\ in dir and dfdsf.xml in file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="dir"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public static bool SplitPath(String path, out string dir, out string file)
        {
            dir = null;
            file = null;
            if (path == null || path.Length < 0)
                return false;

            // split on backslash so we're not path sensitive.
            string[] splitVals = null;

            splitVals = path.Split(Backslash[0], Forwardslash[0]);

            if (splitVals == null || splitVals.Length < 2)
            {
                return false;
            }

            dir = path.StartsWith(Forwardslash) ? Forwardslash : "";
            int len = splitVals.Length;
            for (int i = 0; i < len - 1; i++)
            {
                string val = splitVals[i];
                if (val != null && (val.Length > 0 || dir.Trim(Backslash[0]).Length == 0))
                    dir += val + Backslash;
            }
            file = splitVals[len - 1];
            return true;
        }

        public static bool MoveFile(String strFromFile, String strToDirectory, bool fRenameAllowed)
        {
            bool fRet = false;
            string dir;
            string file;
            if (SplitPath( strFromFile, out dir, out file))
            {
                fRet = MoveFile(dir, file, strToDirectory, fRenameAllowed);
            }
            return fRet;
        }

        public static bool MoveFile(String strFromDirectory, string strFile, String strToDirectory, bool fRenameAllowed)
        {
            if (strFromDirectory != null)
            {
                DirectoryInfo fromDir = new DirectoryInfo(strFromDirectory);
                if (!fromDir.Exists)
                {
                    string strError = String.Format("From Directory {0} does not exist!", strFromDirectory);
                    Logger.LogError(Logger.Logs.IO, "FileHandler.MoveFile()", "NoSourceDir", null, strError);
                    return false;
                }
            }

            if (strToDirectory != null)
            {	//If the Destination Directory Doesn't Exists, Create It And Retest It
                DirectoryInfo toDir = new DirectoryInfo(strToDirectory);
                if (!toDir.Exists)
                {
                    toDir.Create();
                    toDir = new DirectoryInfo(strToDirectory);
                    if (!toDir.Exists)
                    {
                        string strError = String.Format("To Directory {0} does not exist!", strToDirectory);
                        Logger.LogError(Logger.Logs.IO, "FileHandler.MoveFile()", "NoDestDir", null, strError);
                        return false;
                    }
                }
            }


            string strSourceFile = strFromDirectory;
            FileHandler.AppendPathSeparator(ref strSourceFile);
            strSourceFile += strFile;
            if (!File.Exists(strSourceFile))
            {
                string strError = String.Format("Source File {0} does not exist!", strSourceFile);
                Logger.LogError(Logger.Logs.IO, "FileHandler.MoveFile()", "NoSourceFile", null, strError);
                return false;
            }

            string strDestFile = strToDirectory;
            FileHandler.AppendPathSeparator(ref strDestFile);
            strDestFile += strFile;

            if (strSourceFile == strDestFile)
            {
                string strLog = String.Format("Source File {0} and Destination File match!", strSourceFile);
                Logger.LogError(Logger.Logs.IO, "FileHandler.MoveFile()", "SourceDestMatch", null, strLog);
                return false;
            }

            if (File.Exists(strDestFile))
            {
                if (fRenameAllowed)
                {
                    if (!SelectUniqueFileName(strToDirectory, strFile, out strDestFile))
                    {
                        string strError = String.Format("Unique File for Directory {0} File {1} failed!", strToDirectory, strFile);
                        Logger.LogError(Logger.Logs.IO, "FileHandler.MoveFile()", "UniqueNameFailed", null, strError);
                        return false;
                    }
                }
                else
                {
                    string strError = String.Format("Destination File {0} exists!", strDestFile);
                    Logger.LogError(Logger.Logs.IO, "FileHandler.MoveFile()", "DestFileExists", null, strError);
                    return false;
                }
            }

            File.Move(strSourceFile, strDestFile);

            // Delete old file if still there
            FileHandler.DeleteFile(strSourceFile);
            return true;
        }

        public static void DeleteFile(String file)
        {
            try
            {
                if (file != null && file.Length > 0)
                    File.Delete(file);
            }
            catch (Exception e)
            {
                String strError = String.Format("Delete File {0} Failed!", file == null ? "{NoFileSpecified}" : file);
                Logger.LogError(Logger.Logs.IO, "FileHandler.DeleteFile()", strError, null, e);
            }
        }

        public static bool CreateDirectory( string directory )
        {
            if( directory == null || directory.Length < 1 )
                return false;

            if( Directory.Exists( directory ) )
                return true;

            try
            {
                Directory.CreateDirectory( directory );
                return true;
            }
            catch { return false; }
        }
    
		/// <summary>
		/// Encrypts a source file and deposits it to a destination file.
		/// </summary>
		/// <param name="Source">Source file to be encrypted</param>
		/// <param name="Target">Destination for encrypted file</param>
		/// <returns>True if successful</returns>
		public static bool FilePack(string Source, string Target)
		{
			return DoFilePack(ref Source, ref Target, false);
		}

		/// <summary>
		/// Decrypts a source file and deposits it to a destination file.
		/// </summary>
		/// <param name="Source">Source file to be decrypted</param>
		/// <param name="Target">Destination for decrypted file</param>
		/// <returns>True if successful</returns>
		public static bool FileUnpack(string Source, string Target)
		{
			return DoFilePack(ref Source, ref Target, true);
		}

		/// <summary>
		/// DoFilePack does the work to encrypt or decrypt a source file and place it to a destination file.
		/// If the source file is already encrypted and the unpack flag is false, then it is simply copied without encryption.
		/// If the source file is not encrypted and the unpack flag is true, then it is simply copied without encryption.
		/// </summary>
		/// <param name="Source">Source file to be encrypted/decrypted</param>
		/// <param name="Target">Destination for encrypted/decrypted file</param>
		/// <param name="Unpack">True if unpacking (decrypting), false if packing(encrypting)</param>
		/// <returns>True if successful</returns>
		private static bool DoFilePack(ref string Source, ref string Target, bool Unpack)
		{
			bool bReturn = false;
			
			if( false == File.Exists(Source) )
			{
				Logger.LogNotice(Logger.Logs.IO, "DoFilePack() - File not found", null, null, Source);
				return bReturn;
			}

			try {
			
				//  Open the file for byte reading
				FileStream fsIn = new FileStream(Source, FileMode.Open,
					FileAccess.Read,
					FileShare.None );
			
				//  Create a reader for the file
				BinaryReader br = new BinaryReader( fsIn );
			
				// Check if the input file is already packaged
				//

				if( null == br )
				{
					Logger.LogError(Logger.Logs.IO, "DoFilePack() - Error reading file", null, null, Source);
					return false;
				}

				bool bInputIsEncrypted = false;
				string strPackVersionID = "(!GarlavexPackage!)";

				// read in the ID to see if it is a packaged file.
				char[] checkPackChars = br.ReadChars(strPackVersionID.Length);

				if(strPackVersionID != new string(checkPackChars))
					br.BaseStream.Seek(0, SeekOrigin.Begin); //it's not a packaged file, reset to beginning of file.
				else 
					bInputIsEncrypted = true;  //mark packaged files

				//  If ((file is already encrypted) and (we're not unpacking)) or
				//  ((file is not already encrypted) and (we are unpacking)), then
				//  just copy the file to the destination, otherwise, encrypt/decrypt
				//  the file.
				//
				if( (bInputIsEncrypted && !Unpack) || (!bInputIsEncrypted && Unpack) )
				{
					//Close the files
					br.Close();
					fsIn.Close();
					File.Copy(Source, Target, true);
					return true;
				}

				//  Create the output file Target for writing.
				//
				FileStream fsOut = new FileStream( Target, FileMode.Create );

				//  Create a writer for the destination file
				//

				BinaryWriter bw = new BinaryWriter(fsOut);
			
				//  Check that this succeeded
				//  
				if( null == bw )
				{
					//   Close the file
					br.Close();
					fsIn.Close();

					//
					//   Complain loudly that we couldn't open the file
					//
					Logger.LogError(Logger.Logs.IO, "DoFilePack() - Error creating file", null, null, Source);
					return false;
				}

				if (false == Unpack)
				{
					for(int i = 0; i < strPackVersionID.Length; i++)
					{
						bw.Write(strPackVersionID[i]);
					}
				}
				//
				// Initialize the encryption key then start encrypting input data blobs
				// until the entire input file (a file which may be a packaged file) has
				// been read and processed
				//
				CryptoRC4 Crypto = new CryptoRC4();
				Crypto.EncryptionKey	= "ENCRYPTION_KEY_PLACEHOLDER";
			
				bool bMore = true, bEncrypted = true;
				int nBytesInput = 0, nDataInBlobSize = 10000;
				byte[] inData = new byte[nDataInBlobSize];
				while(bMore)
				{
					// Read incremental blob and encrypt
					nBytesInput = br.Read( inData, 0, nDataInBlobSize );
				
					if (false == Crypto.Encrypt(ref inData, nBytesInput))
					{
						Logger.LogError(Logger.Logs.IO, "DoFilePack() - Error encrypting/decrypting source text", null, null, Source);
						bMore = bEncrypted = false;
					}
					else
					{
						bw.Write(Crypto.Value_Bytes);

						if (nBytesInput != nDataInBlobSize) 
						{
							bMore = false;
						}
					}

				}


				// 
				//  Close the file.   
				//
				bw.Close();

				fsOut.Close();
				br.Close();
				fsIn.Close();
				bReturn = bEncrypted;
			}
			catch( Exception e )
			{
				Logger.LogError(Logger.Logs.IO, "DoFilePack() - Error in packing. file="+Source, null, null, e.Message);
			}
			
			return bReturn;
		}
	}
}
