/*
 * One product and quantity on an order template. SetProductInfo copies the product's id, lookup
 * code, name as Description and description as Comment.
 */
namespace GARLAVEX.Entities
{
	using GARLAVEX.Platform.BusinessTypes;
	using GARLAVEX.Platform;

	public class OrderTemplateLine : Entity
	{
		public BusinessId OrderTemplateId;
		public BusinessId ProductId;
		public BusinessString LookupCode;
		public BusinessString Comment;
		public BusinessString Description;
		public BusinessQuantity Quantity;
		
		public void SetProductInfo(Product product)
		{
			this.ProductId = product.Id;
			this.LookupCode = product.LookupCode;
			this.Description = product.Name;
			this.Comment = product.Description;
		}

		public OrderTemplateLine() { }
	}
}
