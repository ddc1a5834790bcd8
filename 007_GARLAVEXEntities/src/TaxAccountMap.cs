/*
 * Adds a tax id and a store tax code id to the inherited account id pair. Query casts the entity
 * mapper to ITaxAccountMapQuery and throws if the mapper does not implement it.
 */
using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Entities;

namespace GARLAVEX.Entities
{
		public class TaxAccountMap : TypeSpecificMap
		{
				public ITaxAccountMapQuery Query
				{
						get 
						{ 
								if (_query == null) 
								{
										_query = this.EntityMapper as ITaxAccountMapQuery;
								}
								if (_query == null) 
								{
										string errMsg = string.Format("Tax Account query type is not supported by the installed Application Connector");
										throw new Exception(errMsg);
								}							
								return _query;
						}
				}

				private BusinessId _taxId;
				private BusinessId _sbaTaxCodeId;

				/// <summary>
				/// Shared by all instances: the first successful cast is kept for every later
				/// TaxAccountMap, and a failed cast is retried on the next read.
				/// </summary>
				private static ITaxAccountMapQuery _query;

				public BusinessId TaxId
				{
						get { return _taxId; }
						set { _taxId = value; }
				}		

				/// <summary>
				/// This is the small business associate code that identifies the store's tax jurisdiction.
				/// </summary>
				public BusinessId SbaTaxCodeId
				{
						get { return _sbaTaxCodeId; }
						set { _sbaTaxCodeId = value; }
				}
		}
}
