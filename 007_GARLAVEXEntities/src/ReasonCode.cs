/*
 * Holds a reason code entity with its type, code text, description and a time frame bounded by
 * start and end dates, all as plain get/set pairs except EndDate. A new instance starts as a
 * Discount reason.
 */
using System;
using System.Xml.Serialization;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	public class ReasonCode : Entity
	{
		private ReasonCodeType reasonType;
		private BusinessString code;
		private BusinessString description;
		private TimeFrameType timeFrame;
		private BusinessDateTime startDate;
		private BusinessDateTime endDate;

		public ReasonCode()
		{
			this.ReasonType = ReasonCodeType.Discount;
		}

		public ReasonCodeType ReasonType
		{
			get { return this.reasonType; }
			set { this.reasonType = value; }
		}

		public BusinessString Code
		{
			get { return this.code; }
			set { this.code = value; }
		}

		public BusinessString Description
		{
			get { return this.description; }
			set { this.description = value; }
		}

		public TimeFrameType TimeFrame
		{
			get { return this.timeFrame; }
			set { this.timeFrame = value; }

		}

		public BusinessDateTime StartDate
		{
			get { return this.startDate; }
			set { this.startDate = value; }

		}

		public BusinessDateTime EndDate
		{
			get
			{
				// When TimeFrame is Forever, the stored end date is ignored and a new date fifty
				// years past the current local time is built on each read, so two reads differ
				// slightly. The setter still stores its value, which is returned again once
				// TimeFrame changes.
				if(this.TimeFrame == TimeFrameType.Forever)
					return new BusinessDateTime(DateTime.Now.AddYears(50));
				return this.endDate;
			}
			set
			{
				this.endDate = value;
			}
		}

	}
}
