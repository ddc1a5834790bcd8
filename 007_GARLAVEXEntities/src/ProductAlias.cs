using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// An alternative code (alias) by which a product can be identified
	/// </summary>
	public class ProductAlias : Entity
	{
		private BusinessId		_productId;
		private BusinessString	_alias;

		/// <summary>
		/// Query object to facilitate searches for product aliases
		/// </summary>
		/// <returns></returns>
		static IProductAliasQuery _query = null;
		public IProductAliasQuery Query
		{
			get
			{
				if (_query == null)
					_query = EntityMapper as IProductAliasQuery;

				// Throws when the connector offers no alias query rather than returning null.
				if (_query == null)
				{
					string message = string.Format("Product Alias type is not supported by the installed Application Connector");
					throw new System.Exception(message);
				}
				return _query;
			}
		}

		/// <summary>
		/// DB ID of invnetory item that this aliast belongs to
		/// </summary>
		public BusinessId ProductId
		{
			set{ _productId = value;}
			get{ return _productId;}
		}

		/// <summary>
		/// A custom barcode for the product
		/// </summary>
		public BusinessString Alias
		{
			set{ _alias = value;}
			get{ return _alias;}
		}		
	}
}
