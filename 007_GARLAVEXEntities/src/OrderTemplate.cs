/*
 * Reusable order definition with a name, comment, terms, a shipping service and template lines.
 * CreateSalesOrder copies these into new sales orders, and AddOrderLine stamps this template's Id
 * on each added line.
 */
namespace GARLAVEX.Entities
{
	using System.Collections;

	using GARLAVEX.Platform.BusinessTypes;
	using GARLAVEX.Platform.Entities;
	using GARLAVEX.Platform;

	public class OrderTemplate : Entity
	{
		private BusinessString _name;
		public BusinessString Comment;
		public BusinessString TermsAndConditions;
		public BusinessId ShippingServiceId;
		private ArrayList _orderLines;

		#region Properties

		public override BusinessString Name
		{
			get {return this._name;}
			set {this._name = value;}
		}

		public ArrayList OrderLines
		{
			get {return this._orderLines;}
			set {this._orderLines = value;}
		}

		#endregion

		public void AddOrderLine(OrderTemplateLine line)
		{
			line.OrderTemplateId = this.Id;
			this._orderLines.Add(line);
		}

		public OrderTemplate()
		{
			this._orderLines = new ArrayList();
		}
	}

}
