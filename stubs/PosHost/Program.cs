// Host example for the point-of-sale rules and processes, doing the point of sale's part (the point
// of sale can't run here): builds an EventContext from a sale (customer, lines, tender) and raises
// the business events through BusinessRegistry.EventLibrary (the rules run in GlobalRegistry's
// RulesEngine): CalculateDiscounts while the sale is rung up, whose discounts it applies to their
// lines, the tender's process (ProcessLoyaltyPayment or ProcessWebStorePayment), then PostTransaction.
// Usage: mono PosHost.exe <customer id, 0 for none> <item id>x<quantity>@<price> ...
//            [loyalty <amount> | weborder <order id> <amount>]
using System;
using System.Collections;
using System.Globalization;
using GARLAVEX.Entities;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Framework;
using GARLAVEX.Processes;

namespace PosHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: PosHost <customer id> <item>x<qty>@<price> ... [loyalty <amount> | weborder <order id> <amount>]");
				return 2;
			}
			SalesOrder order = BusinessRegistry.Factory.CreateSalesOrder();
			int i = 1;
			for (; i < args.Length && args[i].IndexOf('x') > 0; i++)
			{
				string[] parts = args[i].Split('x', '@');
				order.AddOrderLine(Line(int.Parse(parts[0]), float.Parse(parts[1], CultureInfo.InvariantCulture), decimal.Parse(parts[2], CultureInfo.InvariantCulture)));
			}
			EventContext context = Sale(int.Parse(args[0]), order);

			CalculateDiscounts(context);
			ApplyDiscounts(context);
			foreach (Discount discount in (ArrayList)context.Dictionary["Discounts"] ?? new ArrayList())
				Console.WriteLine("discount {0} on item {1} (rule {2})", discount.DiscountType, discount.OrderLine.ProductId.Value, discount.DiscountRule.Id.Value);
			Alert(context);

			bool tendered = true;
			if (i + 1 < args.Length && args[i] == "loyalty")
				tendered = TenderLoyalty(context, decimal.Parse(args[i + 1], CultureInfo.InvariantCulture));
			else if (i + 2 < args.Length && args[i] == "weborder")
				tendered = TenderWebOrder(context, int.Parse(args[i + 1]), decimal.Parse(args[i + 2], CultureInfo.InvariantCulture));
			Alert(context);
			if (!tendered)
				return 1;

			// The tender's process saved its own copy of the customer: the sale is posted with the
			// customer as it now stands.
			context = Sale(int.Parse(args[0]), order);
			PostTransaction(context);
			Customer customer = (Customer)context.GetEntity(typeof(Customer));
			if (customer != null)
				Console.WriteLine("loyalty balance {0:0.00}, points {1}", customer.LoyaltyBalance, customer.LoyaltyPoints);
			return 0;
		}

		public static OrderLine Line(int itemId, float quantity, decimal price)
		{
			OrderLine line = new OrderLine();
			line.ProductId = new BusinessId(itemId);
			line.Quantity = new BusinessQuantity(quantity);
			line.Price = new BusinessMoney(price);
			return line;
		}

		/// <summary>The sale's context: the order, its customer (loaded) and "CustomerId".</summary>
		public static EventContext Sale(int customerId, SalesOrder order)
		{
			EventContext context = new EventContext();
			context.SetEntity(order);
			context.Dictionary["CustomerId"] = customerId;
			Customer customer = BusinessRegistry.Factory.CreateCustomer();
			if (customerId != 0 && customer.Load(new BusinessId(customerId)))
				context.SetEntity(customer);
			return context;
		}

		public static void CalculateDiscounts(EventContext context)
		{
			BusinessRegistry.EventLibrary.FireEvent((int)BusinessLayerEvents.CalculateDiscounts, context);
		}

		/// <summary>
		/// Applies each discount to its line as a point of sale does: the line takes the rule's id
		/// and the discounted price; free units go on a line of their own at price 0.
		/// </summary>
		public static void ApplyDiscounts(EventContext context)
		{
			SalesOrder order = (SalesOrder)context.GetEntity(typeof(SalesOrder));
			foreach (Discount discount in (ArrayList)context.Dictionary["Discounts"] ?? new ArrayList())
			{
				OrderLine line = discount.OrderLine;
				if (discount is QuantityDiscount && ((QuantityDiscount)discount).DiscountQty < line.Quantity.Value)
				{
					float free = ((QuantityDiscount)discount).DiscountQty;
					line.Quantity = new BusinessQuantity(line.Quantity.Value - free);
					line = Line(line.ProductId.Value, free, 0m);
					order.AddOrderLine(line);
				}
				else if (discount is QuantityDiscount)
					line.Price = new BusinessMoney(0m);
				else if (discount is AmountDiscount)
					line.Price = new BusinessMoney(line.Price.Value - ((AmountDiscount)discount).DiscountAmt);
				else
					line.Price = new BusinessMoney(line.Price.Value * (100 - (decimal)((PercentDiscount)discount).DiscountPct) / 100);
				line.DiscountRuleId = discount.DiscountRule.Id;
			}
		}

		public static void PostTransaction(EventContext context)
		{
			BusinessRegistry.EventLibrary.FireEvent((int)BusinessLayerEvents.PostTransaction, context);
		}

		public static bool TenderLoyalty(EventContext context, decimal amount)
		{
			context.Dictionary["AmountTendered"] = amount;
			return new ProcessLoyaltyPayment().Execute(context);
		}

		public static bool TenderWebOrder(EventContext context, int orderId, decimal amount)
		{
			context.Dictionary["OrderId"] = orderId;
			context.Dictionary["AmountTendered"] = amount;
			return new ProcessWebStorePayment().Execute(context);
		}

		static void Alert(EventContext context)
		{
			UserAlert alert = (UserAlert)context.Dictionary["UserAlert"];
			if (alert != null)
				Console.WriteLine("alert ({0}): {1}", alert.Alert, alert.Message);
			context.Dictionary.Remove("UserAlert");
		}
	}
}
