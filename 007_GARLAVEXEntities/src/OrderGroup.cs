/*
 * Groups orders and order exceptions in collections created by the constructor. CreateSalesOrder
 * turns a template and a customer into a saved sales order. It prices each template line for the
 * customer and sums price times quantity. It then applies a fixed tax rate when the customer is
 * taxable. AddOrder links an existing order to this group by stamping the group's Id on it.
 */
namespace GARLAVEX.Entities
{
    using System;

    using GARLAVEX.Platform.BusinessTypes;
    using GARLAVEX.Platform.Entities;
    using GARLAVEX.Platform;

	public class OrderGroup : Entity
	{
		/// <summary>
		/// Applied to the whole subtotal of a taxable order; for example, a 200.00 subtotal gives
		/// 17.00 tax and a 217.00 total.
		/// </summary>
		private static readonly decimal DefaultTaxRate = 0.085M;

		private BusinessString _name;
		public BusinessString Comment;
		public BusinessId ParentEntityId;
		public BusinessString ParentEntityType;
		public EntityCollection Orders;
		public EntityCollection Exceptions;

		#region Properties

		public override BusinessString Name
		{
			get {return this._name;}
			set {this._name = value;}
		}

		#endregion

		public SalesOrder CreateSalesOrder(OrderTemplate template, Customer customer, PriceLevel minPriceLevel, 
			SalesChannel channel, bool fAddShipping, int shipServiceOverride, int shipToOverride)
		{
			if (template == null)
				throw new BusinessException("No order template specified and required to create sales order.", typeof(OrderTemplate), 0);

			if (customer == null)
				throw new BusinessException("No customer specified and required to create sales order.", typeof(Customer), 0);

			// Fill the template lines collection
			template.LoadAssociations();

			// Lines are checked only after LoadAssociations has filled them; a null or empty list
			// throws, naming the template and its Id.
			if (template.OrderLines == null || template.OrderLines.Count <= 0)
				throw new BusinessException("No line items defined on the Order Template.  Name=" + template.Name.Value, 
						typeof(OrderTemplate), template.Id.Value);

			// Create order
			SalesOrder so = BusinessRegistry.Factory.CreateSalesOrder();
			so.Comment = template.Comment;
			so.TermsAndConditions = template.TermsAndConditions;
            // With shipping requested, a positive override wins and anything else falls back to
            // the template's service. Example: override 0 uses the template. Without shipping, the
            // service Id is 0.
            if (fAddShipping)
            {
                if (shipServiceOverride > 0)
                {
                    so.ShippingServiceId = new BusinessId(shipServiceOverride);
                }
                else
                {
                    so.ShippingServiceId = BusinessId.Copy(template.ShippingServiceId);
                }
            }
            else
            {
                so.ShippingServiceId = new BusinessId(0);
            }
			// The ship-to is set only for a positive override; otherwise it keeps whatever the new
			// order starts with.
			if(shipToOverride > 0)
			{
				so.ShipToId = new BusinessId(shipToOverride);
			}
			so.LocationId = BusinessRegistry.StoreId;
			so.SalesChannel = channel;
			so.Purchaser = customer.PersonSummary;
			// Taxability is the inverse of the customer's exemption and is copied onto every line
			// below.
			so.IsTaxable = !customer.IsTaxExempt;

			decimal amount = 0;
			// Null template lines are skipped. A product that fails to load throws before Save is
			// reached, so no order is saved.
			foreach (OrderTemplateLine otl in template.OrderLines)
			{
				if (otl == null)
					continue;
				int productId = otl.ProductId.Value;
				Product product = BusinessRegistry.Factory.CreateProduct();
				if (!product.Load(new BusinessId(productId)))
					throw new BusinessException("Product not found.  Unable to create order", typeof(Product), otl.ProductId.Value);

				OrderLine line = BusinessRegistry.Factory.CreateOrderLine();
				line.SetProductInfo(product);

				PriceLevel pl;
				// GetPrice reports through pl which price level it used, and the switch records
				// that as the line's price source. Base and MSRP both map to BasePrice, and any
				// other level throws.
				line.Price = new BusinessMoney(product.GetPrice(customer, minPriceLevel, out pl));
				switch (pl)
				{
					case PriceLevel.Level1: line.PriceSource = (int)OrderLinePriceSource.PriceLevel1;  break;
					case PriceLevel.Level2: line.PriceSource = (int)OrderLinePriceSource.PriceLevel2;  break;
					case PriceLevel.Level3: line.PriceSource = (int)OrderLinePriceSource.PriceLevel3;  break;
					case PriceLevel.Base:
					case PriceLevel.MSRP:
						line.PriceSource = (int)OrderLinePriceSource.BasePrice;  break;
					default:
						throw new VSFApplicationException("Invalid PriceLevel specified");
				}

				// FullPrice keeps the product's base price whichever level was charged.
				line.FullPrice = product.Price.Base;
				line.IsTaxable = so.IsTaxable;
				line.Quantity = otl.Quantity;
				line.Comment = otl.Comment;
				line.Description = otl.Description;

				// Example: lines of 10.00 x 3 and 5.00 x 2 give a subtotal of 40.00.
				amount += line.Price.Value * (decimal)line.Quantity.Value;

				so.AddOrderLine(line);
			}

			// Tax is computed once on the subtotal and stored on the order only; no line's Tax is
			// set here.
			decimal taxAmount = 0;
			if (so.IsTaxable)
				taxAmount = amount * DefaultTaxRate;
			so.Tax = new BusinessMoney(taxAmount);
			amount += taxAmount;

			// The total is subtotal plus tax, and the order is saved before it is returned.
			so.Total = new BusinessMoney(amount);
			so.Save();

			return so;
		}

		/// <summary>
		/// Stamps this group's Id on the order and stores it in Orders under the order's Id as key.
		/// </summary>
		public void AddOrder(Order order)
		{
			order.OrderGroupId = this.Id;
			this.Orders[order.Id] = order;
		}

		public OrderGroup()
		{
			this.Orders = new EntityCollection();
			this.Exceptions = new EntityCollection();
		}
	}
}
