/*
 * Writes formatted log entries to one text file per category under the machine's configured log
 * path, and falls back to the Windows Application event log when the directory can't be created or
 * writing fails. The static Log, LogError, LogWarning and LogNotice overloads each build a
 * short-lived Logger that holds a category and a level, then call LogData. LogData decides whether
 * to write, FormatBuffer builds the entry text and LogToFile appends it. Info entries are written
 * only when logging is enabled globally or for that category, while every other level passes that
 * check regardless of configuration.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Web;
using System.Text;

using GARLAVEX.Platform.IO;

namespace GARLAVEX.Platform
{
	public class Logger
	{
		/// <summary>
		/// Levels are ordered from least to most severe; LogEvent maps Info and Notice to
		/// Information, and Fatal falls through to SuccessAudit.
		/// </summary>
		public enum Levels : int { Info = 0, Notice, Warning, Error, Fatal }
		/// <summary>
		/// Each member's name becomes a file name, so Logs.DB writes to LogPath + "DB.log", and
		/// renaming a member renames its file.
		/// </summary>
		public enum Logs : int
		{
			Main = 0, 

			Admin,
			Backup,
			Component,
			DataMapper,
			DTO,
			BusinessType,
			Data,
			DB,
			DBField,
			Entity,
			IO,
			UI,
			Wizard,
			WineClub,
			FTP,
			Net,
			Utility,
			Process,
			Delete,
			DiscountEngine,
			Install,
			UpdateEngine,
			Memberships,
			Payment,
			Orders,
			Import,
			ImportColumns,
			ImportDistributorNoMatch,
			ImportDistributorMatch,
			ImportSupplierDuplicates,
			ImportMatches,
			ImportProgress,
			Export,
			Setup,
			Serialization,
			ServiceBroker,
			SiteBroker,
			StoredProcs,			
			Sync,
			SyncCentral,
			SyncEntityImport,
			SyncEntityExport,
			SyncDeleteImport,
			SyncDeleteExport,
			SyncSinceImport,
			SyncSinceExport,

			Central,
			Kiosk,
            Handheld,
            SbaConnector,
			License,
			Test,
			Trans,
			Trace,
			RMS,
			INTEGRATION,
			EVTPOS,
			EVTUPDATE,
			SYSTEM,
			WARN,
			PosClient,
			Console,
			Exception,
		}

		/// <summary>
		/// These defaults are used by the parameterless constructors and by the overloads that take
		/// no Logs argument.
		/// </summary>
		const Logs DefaultLogs = Logs.Main;
		const Levels DefaultLevels = Levels.Info;

		/// <summary>
		/// Size limit in bytes: once a file is larger than 1,000,000 bytes it is deleted before the
		/// next write, so the earlier entries are discarded rather than rolled over.
		/// </summary>
		const int iMaxSize = 1000000;

		private Logs         _logs;
		private Levels       _levels;

		private const string LogFileSuffix = ".log";
		public const string OneNewLine = "\r\n";
		/// <summary>
		/// Two CRLF pairs end each entry, which leaves a blank line between entries in the file.
		/// </summary>
		public const string NewLine = "\r\n\r\n";
		public const string Tab = "\t";

		private const string EventLogName = "Application";
		private const string EventLogMachine = ".";
		private const string EventLogSource = "GARLAVEXLogger";
		/// <summary>
		/// Static, so every Logger instance shares it; it is incremented on each attempt to write
		/// an event entry, which makes event IDs count those attempts since the process started.
		/// </summary>
		private static int _eventLogId = 1;

		private string GetLogFileName(Logs logs)
		{
            // LogPath is concatenated directly, so it must end with a path delimiter: "C:\Logs\"
            // with Logs.Sync gives "C:\Logs\Sync.log".
            return GlobalRegistry.MachineConfig.LogPath + logs.ToString() + LogFileSuffix;
		}

		private string FormatBuffer(string function, string context, object obj, string msg)
		{
			StringBuilder sbData = new StringBuilder();
			
			// An entry looks like "[Warning] - {date time} - Func - <ctx> - obj - message"
			// followed by a blank line.
			String LevelDbg = "[" + _levels.ToString() + "] - ";
			sbData.Append(LevelDbg);
			
			sbData.Append("{");
			// "G" formats the local time in the current culture's general date and long time
			// pattern.
			sbData.AppendFormat("{0:G}", DateTime.Now);
			sbData.Append("} - ");

			// Only null parts are left out; empty strings still add their separators, so the
			// static message overloads, which pass String.Empty, produce "[Info] - {...} -  - <> -
			// text".
			if (function != null)
			{
				sbData.Append(function);
				sbData.Append(" - ");
			}

			if (context != null)
			{
				sbData.AppendFormat("<{0}> - ", context);
			}

			if (obj != null)
			{
				sbData.Append(obj.ToString());
				sbData.Append(" - ");
			}

			if (msg != null)
			{
				sbData.Append(msg);
			}

			sbData.Append(NewLine);

			return sbData.ToString();
		}

		private void LogToFile(string target, string buffer)
		{
			// Log the data
			StreamWriter sw = null;
			try
			{
				FileInfo fi = new FileInfo(target);
				// The size is checked before the file is opened, so the entry that crosses the
				// limit is still appended and the file is reset on the next write.
				if (fi.Exists)
				{
					// Start a new log file if the size has grown large enough
					if (fi.Length > iMaxSize)
					{
						FileHandler.DeleteFile(target);
					}
				}

				if (!File.Exists(target))
				{
					sw = File.CreateText(target);
				}
				else
				{
					sw = File.AppendText(target);
				}

				// If opening or writing throws, the already formatted buffer goes to the event log
				// as the context, where FormatBuffer wraps it a second time; the finally block
				// closes the writer on both paths.
				sw.Write(buffer);
			}
			catch (Exception e)
			{
				// Create an event log entry
				LogEvent("Logger.LogToFile()", buffer, this, e);
			}
			finally
			{
				if (sw != null)
				{
					sw.Close();
				}
			}
		}

		#region Log*() Static Methods
		/// <summary>
		/// The message is passed through String.Format only when args are given: "{0} rows" with 5
		/// gives "5 rows", but with no args "{0} rows" is written literally. A null message gives
		/// empty text.
		/// </summary>
		public static void Log(Logs logs, Levels levels, string message, params object[] args)
		{
			StringBuilder sbMessage = new StringBuilder();
			if (message != null)
			{
				if (args != null && args.Length > 0)
				{
					sbMessage.Append(String.Format(message, args));
				}
				else
				{
					sbMessage.Append(message);
				}
			}
			Logger log = new Logger(logs, levels);
			log.LogData(String.Empty, String.Empty, null, sbMessage.ToString());
		}

		/// <summary>
		/// Same formatting as the overload above, with the exception's ToString appended after the
		/// message text.
		/// </summary>
		public static void Log(Logs logs, Levels levels, Exception e, string message, params object[] args)
		{
			StringBuilder sbMessage = new StringBuilder();
			if (message != null)
			{
				if (args != null && args.Length > 0)
				{
					sbMessage.Append(String.Format(message, args));
				}
				else
				{
					sbMessage.Append(message);
				}
			}
			if (e != null)
			{
				sbMessage.Append("Exception " + e.ToString());
			}
			Logger log = new Logger(logs, levels);
			log.LogData(String.Empty, String.Empty, null, sbMessage.ToString());
		}

		public static void Log(Logs logs, Levels levels, string function, string context, object obj, Exception e)
		{
			Logger log = new Logger(logs, levels);
			log.LogData(function, context, obj, e);
		}

		public static void Log(Logs logs, Levels levels, string function, string context, object obj, string msg)
		{
			Logger log = new Logger(logs, levels);
			log.LogData(function, context, obj, msg);
		}

		/// <summary>
		/// These overloads log at Info level, so they write only when IsLoggingEnabled is true for
		/// the category.
		/// </summary>
		public static void Log(Logs logs, string function, string context, object obj, Exception e)
		{
			Log(logs, Levels.Info, function, context, obj, e);
		}

		public static void Log(Logs logs, string function, string context, object obj, string msg)
		{
			Log(logs, Levels.Info, function, context, obj, msg);
		}

		public static void Log(string function, string context, object obj, Exception e)
		{
			Log(DefaultLogs, Levels.Info, function, context, obj, e);
		}

		public static void Log(string function, string context, object obj, string msg)
		{
			Log(DefaultLogs, Levels.Info, function, context, obj, msg);
		}
		#endregion

		#region LogError Methods

		public static void LogError(Logs log, string message, params object[] args)
		{
			Logger.Log(log, Levels.Error, message, args);
		}

		public static void LogError(Logs log, Exception e, string message, params object[] args)
		{
			Logger.Log(log,Levels.Error, e, message, args);
		}

		/// <summary>
		/// Passes a null message and null args, so the entry text is just "Exception " followed by
		/// the exception's ToString.
		/// </summary>
		public static void LogException(Logs log, Exception ex)
		{
			Logger.Log(log, Levels.Error, ex, null, null);
		}

		public static void LogError(Logs logs, string function, string context, object obj, Exception e)
		{
			Log(logs, Levels.Error, function, context, obj, e);
		}

		public static void LogError(Logs logs, string function, string context, object obj, string msg)
		{
			Log(logs, Levels.Error, function, context, obj, msg);
		}

		public static void LogError(string function, string context, object obj, Exception e)
		{
			Log(DefaultLogs, Levels.Error, function, context, obj, e);
		}

		public static void LogError(string function, string context, object obj, string msg)
		{
			Log(DefaultLogs, Levels.Error, function, context, obj, msg);
		}
		#endregion

		#region LogWarning Methods

		public static void LogWarning(Logs log, string message, params object[] args)
		{
			Logger.Log(log, Levels.Warning, message, args);
		}

		public static void LogWarning(Logs log, Exception e, string message, params object[] args)
		{
			Logger.Log(log,Levels.Warning, e, message, args);
		}

		public static void LogWarning(Logs logs, string function, string context, object obj, Exception e)
		{
			Log(logs, Levels.Warning, function, context, obj, e);
		}

		public static void LogWarning(Logs logs, string function, string context, object obj, string msg)
		{
			Log(logs, Levels.Warning, function, context, obj, msg);
		}

		public static void LogWarning(string function, string context, object obj, Exception e)
		{
			Log(DefaultLogs, Levels.Warning, function, context, obj, e);
		}

		public static void LogWarning(string function, string context, object obj, string msg)
		{
			Log(DefaultLogs, Levels.Warning, function, context, obj, msg);
		}
		#endregion

		#region LogNotice Methods

		public static void LogNotice(Logs log, string message, params object[] args)
		{
			Logger.Log(log,Levels.Notice, message, args);
		}

		public static void LogNotice(Logs logs, string function, string context, object obj, Exception e)
		{
			Log(logs, Levels.Notice, function, context, obj, e);
		}

		public static void LogNotice(Logs logs, string function, string context, object obj, string msg)
		{
			Log(logs, Levels.Notice, function, context, obj, msg);
		}

		public static void LogNotice(string function, string context, object obj, Exception e)
		{
			Log(DefaultLogs, Levels.Notice, function, context, obj, e);
		}

		public static void LogNotice(string function, string context, object obj, string msg)
		{
			Log(DefaultLogs, Levels.Notice, function, context, obj, msg);
		}
		#endregion

		/// <summary>
		/// Either the global Logging switch or the per-category setting enables Info output;
		/// callers such as MiscUtils check this first to avoid building a message that would not be
		/// written.
		/// </summary>
		public static bool IsLoggingEnabled(Logs logs)
		{
			return GlobalRegistry.MachineConfig.Logging || GlobalRegistry.MachineConfig.IsLogEnabled(logs);
		}
		
		/// <summary>
		/// A null exception is logged as "{NullException}" rather than throwing.
		/// </summary>
		public void LogData(string function, string context, object obj, Exception e)
		{
			String ExceptionMessage = "Exception " + ((e == null) ? "{NullException}" : e.ToString());
			LogData(function, context, obj, ExceptionMessage);
		}

		public void LogData(string function, string context, object obj, string msg)
		{
			try
			{
				// Info entries need logging to be enabled; any other level is written even when
				// logging is disabled.
				if (IsLoggingEnabled(_logs) || (_levels != Levels.Info))
				{
					// Log the data to a file
					if (FileHandler.CreateDirectory(GlobalRegistry.MachineConfig.LogPath))
					{
						string strFileName = GetLogFileName(_logs);
						string buffer = FormatBuffer(function, context, obj, msg);
						LogToFile(strFileName, buffer);
					}
					else
					{
						// If the log directory is unavailable, the entry goes to the event log
						// instead of the file.
						LogEvent(function, context, obj, msg);
					}
				}
			}
			catch (Exception e)
			{
				// Create an event log entry
				LogEvent(function, msg, obj, e);
			}
		}

		/// <summary>
		/// Used as the last fallback by LogData and LogToFile from inside their catch blocks.
		/// </summary>
		public void LogEvent(string function, string context, object obj, Exception e)
		{
			string ExceptionMessage = "Exception " + ((e == null) ? "{NullException}" : e.ToString());
			LogEvent(function, context, obj, ExceptionMessage);
		}

		public void LogEvent(string function, string context, object obj, string msg)
		{
			EventLog eventLog = null;
			try
			{
				// Creating the source on first use registers it under the Application log on the
				// local machine ("."); any failure here lands in the empty catch below, so the
				// entry is dropped instead of throwing back into the callers' catch blocks.
				if (!EventLog.SourceExists(EventLogSource))
				{
					EventLog.CreateEventSource(EventLogSource, EventLogName, EventLogMachine);
				}

				eventLog = new EventLog(EventLogName, EventLogMachine, EventLogSource);

				EventLogEntryType et;

				// Only these four levels have a direct mapping; Fatal uses the default branch.
				switch (_levels)
				{
					case Levels.Info:
					case Levels.Notice:
						et = EventLogEntryType.Information;
						break;
					case Levels.Warning:
						et = EventLogEntryType.Warning;
						break;
					case Levels.Error:
						et = EventLogEntryType.Error;
						break;
					default:
						et = EventLogEntryType.SuccessAudit;
						break;
				}

				string buffer = FormatBuffer(function, context, obj, msg);
				eventLog.WriteEntry(buffer, et, _eventLogId++);
			}
			catch
			{
			}
			finally
			{
				if (eventLog != null)
				{
					eventLog.Close();
					eventLog = null;
				}
			}
		}
		
		/// <summary>
		/// Chains to Main and Info through the two constructors below.
		/// </summary>
		public Logger()
			: this(DefaultLogs)
		{
		}		
		
		public Logger(Logs logs)
			: this(logs, DefaultLevels)
		{
		}		
		public Logger(Logs logs, Levels levels)
		{
			_logs = logs;
			_levels = levels;
		}
	}

}
