/*
 * Static date and time helpers for syncing against a central clock. They parse a fixed early date
 * through MiscUtils, shift times between remote and central by a known offset, and check that a
 * measured clock offset is in range and stable. CalculateTimeDifference derives that offset from a
 * central timestamp plus processing milliseconds, measured against the local clock, and throws
 * when it exceeds 55 minutes either way. ValidateTimeDifference recomputes it and throws when it
 * moved more than 15 seconds from an earlier offset. DateTime.MinValue serves as the null date,
 * which AdjustToCentralTime, AdjustToLocalTime, CalculateTimeDifference and CloseTimes treat
 * specially.
 */
using System;

namespace GARLAVEX.Platform
{
	#region Timeline Class

	public class Timeline
	{
		public static readonly DateTime NullDate = DateTime.MinValue;
		/// <summary>
		/// Parsed by ConvertDate on every GetEarlyDate call, so the result depends on how
		/// MiscUtils.ConvertType reads this text.
		/// </summary>
		private const string EarlyDate = "7/15/2000";
		private const int MaxSyncMins = 55;
		private const int MaxProximitySecs = 15;
		private const int ExportAdjustmentMins = 5;

		#region EarlyDate Methods

		public static DateTime GetEarlyDate()
		{
			DateTime loadDate = ConvertDate(EarlyDate);
			return loadDate;
		}

		public static DateTime ConvertDate(string date)
		{
			object oConvert = MiscUtils.ConvertType(date, typeof(DateTime));
			DateTime dt = NullDate;
			// If the conversion returns null, the result stays at NullDate.
			if (oConvert != null)
			{
				dt = (DateTime)oConvert;
			};

			return dt;
		}

		#endregion EarlyDate Methods

		#region Time Adjustments

		#region Adjustments for Remote Time

		public static DateTime AdjustToCentralTime(DateTime remoteTime, TimeSpan timeDifference)
		{
			if (remoteTime == NullDate)
			{
				return NullDate;
			};

			// Example: remote 10:00 with a +1 hour difference gives 11:00. AdjustToLocalTime
			// subtracts the same span, so the two undo each other for non-null dates.
			DateTime localTime = (remoteTime.Add(timeDifference));
			return localTime;
		}

		public static DateTime AdjustToLocalTime(DateTime centralTime, TimeSpan timeDifference)
		{
			if (centralTime == NullDate)
			{
				return NullDate;
			};

			DateTime localTime = (centralTime.Subtract(timeDifference));
			return localTime;
		}

		#endregion Adjustments for Remote Time

		#region Adjustments for CallDuration

		public static DateTime AdjustForCallDuration(DateTime centralTime, TimeSpan callDuration)
		{
			// Moves back by the duration: 14:30 with a 10-minute call gives 14:20. NullDate gets
			// no special case here, so subtracting a positive span from it goes out of range and
			// throws.
			DateTime endedAt = centralTime - callDuration;
			return endedAt;
		}

		#endregion Adjustments for CallDuration

		#region Adjustments for Export

		public static DateTime AdjustForExportOperation(DateTime lastCentralSyncTime)
		{ // Export time is 5 minutes... roll back last sync record!!
			TimeSpan spanAdjust = new TimeSpan(0, 5, 0);
			DateTime dtCentralLastSync = lastCentralSyncTime.Subtract(spanAdjust);
			return dtCentralLastSync;
		}

		#endregion Adjustments for Export

		#region Proximity and Out-Of-Range Methods

		public static void ValidateTimeDifference(DateTime centralTimeReturned, int processTimeReturned,
			TimeSpan oldTimeDifference)
		{
			// Get New Time Difference and Validate
			TimeSpan newTimeDifference = CalculateTimeDifference(centralTimeReturned, processTimeReturned, false);

			// Proximity Check [for this operation]
			if (!TimeProximityCheck(oldTimeDifference, newTimeDifference))
			{ // Throw Exception, reject operation
				string strError = string.Format("Time Proximity Failure as {0} and {1} too far apart... Retry sync later!",
					oldTimeDifference, newTimeDifference);
				Logger.LogError(Logger.Logs.Sync,
					"Timeline.ValidateTimeDifference()", null, null, strError);
				throw new Exception(strError);
			};
		}

		protected static bool TimeProximityCheck(TimeSpan oldTimeDifference, TimeSpan newTimeDifference)
		{
			TimeSpan diffBetweenTimeDifferences;
			// Takes the absolute gap between the two offsets: an old offset of +30 s and a new one
			// of -10 s gives 40 s, which fails. A gap of exactly 15 s passes, because only a
			// larger gap is rejected.
			if (TimeSpan.Compare(oldTimeDifference, newTimeDifference) >= 0)
			{
				diffBetweenTimeDifferences = oldTimeDifference - newTimeDifference;
			}
			else
			{
				diffBetweenTimeDifferences = newTimeDifference - oldTimeDifference;
			}

			// Not Out-Of-Range
			int maxProximitySecs = 15;
			TimeSpan maxAllowed = new TimeSpan(0, 0, maxProximitySecs);
			if (diffBetweenTimeDifferences > maxAllowed)
			{
				return false;
			}

			return true;
		}

		public static TimeSpan CalculateTimeDifference(DateTime centralTimeReturned, int processTimeReturned, bool fLogDifference)
		{
			DateTime nowLocal = DateTime.Now;

			TimeSpan timeDifference = TimeSpan.Zero;
			// A NullDate central time returns a zero offset with no logging and no range check.
			if (centralTimeReturned != Timeline.NullDate)
			{
				// Calculate Time Difference
				TimeSpan procSpan = new TimeSpan(0, 0, 0, 0, processTimeReturned);
				DateTime processedAtCentral = centralTimeReturned + procSpan;
				timeDifference = processedAtCentral - nowLocal;

				if (fLogDifference)
				{
					string strDifference = string.Format("Time Difference Computed as {0}!",
						timeDifference.ToString());
					Logger.LogNotice(Logger.Logs.Sync,
						"Timeline.CalculateTimeDifference()", null, null, strDifference);
				};

				// Out-Of-Range Check for Sync
				if (!TimeSyncCheck(timeDifference))
				{
					string strMessage = string.Format("Time Difference {0} out-of-range... Retry sync later!", timeDifference);
					Logger.LogError(Logger.Logs.Sync,
						"Timeline.CalculateTimeDifference()", null, null, strMessage);
					throw new Exception(strMessage);
				}
			};

			return timeDifference;
		}

		protected static bool TimeSyncCheck(TimeSpan timeSpan)
		{
			// Not Out-Of-Range
			int maxSynchMins = 55;
			// The accepted range is -55 to +55 minutes, both ends inclusive.
			TimeSpan minAllowedNegative = new TimeSpan(0, (0 - maxSynchMins), 0);
			if (timeSpan < minAllowedNegative)
			{
				return false;
			}
			TimeSpan maxAllowedPositive = new TimeSpan(0, maxSynchMins, 0);
			if (timeSpan > maxAllowedPositive)
			{
				return false;
			}

			return true;
		}

		public static bool CloseTimes(DateTime time1, DateTime time2, int withinSecs)
		{
			// Two null dates count as close, and exactly one null date never does.
			if (time1 == Timeline.NullDate && time2 == Timeline.NullDate)
			{
				return true;
			};

			if (time1 == Timeline.NullDate || time2 == Timeline.NullDate)
			{
				return false;
			};

			// Calculate Time Difference 
			TimeSpan timeDifference;
			if (time1 >= time2)
			{
				timeDifference = time1.Subtract(time2);
			}
			else
			{
				timeDifference = time2.Subtract(time1);
			};

			// TimeSpan Secs
			TimeSpan secSpanCheck = new TimeSpan(0, 0, withinSecs);

			// Check diff
			if (timeDifference < secSpanCheck)
			{
				return true;
			}

			return false;
		}

		#endregion Proximity and Out-Of-Range Methods

		public const int WithinTenSecondWindow = 5;
		#endregion Time Adjustments
	}

	#endregion Timeline Class
}
