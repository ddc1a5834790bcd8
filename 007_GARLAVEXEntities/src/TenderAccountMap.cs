/*
 * Adds a tender id to the inherited account id pair, with a Query that casts the entity mapper to
 * ITenderAccountMapQuery or throws.
 */
using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Entities;

namespace GARLAVEX.Entities
{
		public class TenderAccountMap : TypeSpecificMap
		{
				public ITenderAccountMapQuery Query
				{
						get 
						{ 
								if (_query == null) 
								{
										_query = this.EntityMapper as ITenderAccountMapQuery;
								}
								if (_query == null) 
								{
										string errMsg = string.Format("Tender Account Map query type is not supported by the installed Application Connector");
										throw new Exception(errMsg);
								}							
								return _query;
						}
				}

				private BusinessId _tenderId;

				/// <summary>
				/// Static, so one successful cast serves every TenderAccountMap; a failed cast is
				/// retried on each read.
				/// </summary>
				private static ITenderAccountMapQuery _query;

				public BusinessId TenderId
				{
						get { return _tenderId; }
						set { _tenderId = value; }
				}		
		}
}
