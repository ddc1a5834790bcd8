/*
 * Gathers every file matching a name pattern anywhere beneath a directory, walking the tree with
 * an explicit stack rather than recursion.
 */
namespace GARLAVEX.Platform
{
	using System.IO;
	using System.Collections;

	public class FileSearch
	{
		public FileSearch()
		{
		}

		#region Static Methods

		public static ArrayList FindFile(string directoryName, string fileName)
		{
			ArrayList fileFound = new ArrayList();

			Stack stack = new Stack(50);
			if (stack == null)
			{
				return null;
			}

			DirectoryInfo directoryInfo = new DirectoryInfo(directoryName);
			if (directoryInfo == null)
			{
				return null;
			}

			stack.Push(directoryInfo);

			while (stack.Count != 0)
			{
				directoryInfo = stack.Pop() as DirectoryInfo;

				// fileName is a search pattern, so wildcards such as *.log match; because the
				// stack pops the last pushed directory first, results come in depth-first order,
				// with sibling subdirectories visited in reverse listing order.
				FileInfo[] fileInfo = directoryInfo.GetFiles(fileName);
				if (fileInfo.Length > 0)
				{
					fileFound.AddRange(fileInfo);
				}

				DirectoryInfo[] subDirInfo = directoryInfo.GetDirectories();
				foreach (DirectoryInfo subDirInfos in subDirInfo)
				{
					stack.Push(subDirInfos);
				}
			}

			return fileFound;
		}

		#endregion Static Methods
		
	} // class
} // namespace
