/*
 * Adds department, category and item ids to the inherited account id pair. It exposes the entity
 * mapper as an item account map query, and that property throws when the installed mapper lacks
 * the interface.
 */
using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Entities;

namespace GARLAVEX.Entities
{
		public class ItemAccountMap : TypeSpecificMap
		{
				public IItemAccountMapQuery Query
				{
						get 
						{ 
								if (_query == null) 
								{
										_query = this.EntityMapper as IItemAccountMapQuery;
								}
								if (_query == null) 
								{
										string errMsg = string.Format("Item Account Map query type is not supported by the installed Application Connector");
										throw new Exception(errMsg);
								}							
								return _query;
						}
				}

				private BusinessId _departmentId;
				private BusinessId _categoryId;
				private BusinessId _itemId;

				/// <summary>
				/// This field is static, so the first successful cast is cached for every later
				/// ItemAccountMap; a failed cast leaves it null, so each read retries.
				/// </summary>
				private static IItemAccountMapQuery _query;

				public BusinessId DepartmentId
				{
						get { return _departmentId; }
						set { _departmentId = value; }
				}		
			
				public BusinessId CategoryId
				{
						get { return _categoryId; }
						set { _categoryId = value; }
				}

				public BusinessId ItemId
				{
						get { return _itemId; }
						set { _itemId = value; }
				}
		}
}
