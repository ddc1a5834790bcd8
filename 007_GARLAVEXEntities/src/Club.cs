using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Entities;

namespace GARLAVEX.Entities
{
	/// <summary>Store Club Entity</summary>
	public class Club : Group
	{
			private IClubQuery _query = null;

		#region Embedded Entities
			private OrderTemplate _orderTemplate;
		#endregion

		#region Properties

				/// <summary>
				/// Cached per instance; throws if the connector lacks the club query type.
				/// </summary>
				public IClubQuery Query
				{
						get 
						{ 
								if (_query == null) 
								{
										_query = this.EntityMapper as IClubQuery;
								}
								if (_query == null) 
								{
										string errMsg = string.Format("Club query type is not supported by the installed Application Connector");
										throw new Exception(errMsg);
								}							
								return _query;
						}
				}

				/// <summary>
				/// Queried on every read, not cached, and needs a loaded Id.
				/// </summary>
				public int MemberCount
				{
						get {return Query.GetMembershipCount(Id.Value);}
				}

		public OrderTemplate OrderTemplate 
		{
			get 
			{
				// Loaded lazily from OrderTemplateId; a failed load leaves it null so the next
				// read tries again.
				if (_orderTemplate == null && OrderTemplateId != null) 
				{
						_orderTemplate = BusinessRegistry.Factory.CreateOrderTemplate();
					if (!_orderTemplate.Load(OrderTemplateId)) 
					{
						_orderTemplate = null;
					}
				}
				return _orderTemplate;
			}
			set 
			{
				_orderTemplate = value;
				// Keeps the id field in step with the template, clearing it when set to null.
				OrderTemplateId = (_orderTemplate != null) ? _orderTemplate.Id : null;
			}
		}
		#endregion

		#region Fields
		/// <summary>Club FK to OrderTemplate</summary>
		public BusinessId OrderTemplateId;
		/// <summary>Date when last billed</summary>
		public BusinessDateTime LastProcessed;
		/// <summary>Date when next billing scheduled</summary>
		public BusinessDateTime NextScheduled;
		/// <summary>Price Level see PriceLevel</summary>
		public PriceLevel PriceLevel;
		/// <summary>Club billing type see ClubType</summary>
		public ClubType ClubType;
		/// <summary>Club billing interval see ClubInterval</summary>
		public ClubInterval ClubInterval;
		#endregion

		/// <summary>
		/// Load a Club with default settings
		/// </summary>
		public Club() : base()
		{
				// Clubs default to base pricing; other settings keep their type defaults.
				PriceLevel = GARLAVEX.Entities.PriceLevel.Base;
		}

		/// <summary>
		/// Copies the club fields after the base group fields; the cached template
		/// is not copied, and a non-Club target gets only the base copy.
		/// </summary>
		public override void DataSyncCopyTo(Entity entityTo)
		{
				base.DataSyncCopyTo(entityTo);
				Club dest = entityTo as Club;
				if (dest != null)
				{
					dest.OrderTemplateId = BusinessId.Copy(this.OrderTemplateId);
					dest.ClubType = this.ClubType;
					dest.PriceLevel = this.PriceLevel;
					dest.ClubInterval = this.ClubInterval;
					dest.LastProcessed = BusinessDateTime.Copy(this.LastProcessed);
					dest.NextScheduled = BusinessDateTime.Copy(this.NextScheduled);
				}
		}
	}
}
