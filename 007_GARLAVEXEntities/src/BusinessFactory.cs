/*
 * Builds entity instances in two ways: by name or Type through reflection, and through one typed,
 * virtual Create method per entity. The string overload adds the GARLAVEX.Entities namespace,
 * resolves the type and passes it to the Type overload, which runs the type's parameterless
 * constructor. The typed methods are virtual so a derived factory can return its own subclasses.
 * Code that creates through BusinessRegistry.Factory, as Club does for its order template, uses
 * whatever factory has been installed there.
 */
using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.Entities;

namespace GARLAVEX.Entities
{
		public class BusinessFactory : VSFFactory
		{
				/// <summary>
				/// Name is resolved in this namespace and assembly only, e.g. "Club" becomes
				/// GARLAVEX.Entities.Club; the true flag makes an unknown name throw instead of
				/// returning null.
				/// </summary>
				public override Entity CreateEntity(string entityName)
				{
						// GetType is called without its ignoreCase argument, so case matters:
						// "club" does not find Club.
						System.Type entityType = System.Type.GetType("GARLAVEX.Entities." + entityName, true);
						return CreateEntity(entityType);
				}

				public override Entity CreateEntity(System.Type entityType)
				{
						object[] args = (object[])null;
						// With CreateInstance and a null argument array, InvokeMember calls the
						// parameterless constructor, and NonPublic lets it reach a private or
						// protected one too. A type without such a constructor throws
						// MissingMethodException, and an abstract type such as TypeSpecificMap
						// cannot be created and throws. An exception inside the constructor
						// arrives wrapped in TargetInvocationException.
						object iChoice = entityType.InvokeMember(null, 
								System.Reflection.BindingFlags.CreateInstance | 
								System.Reflection.BindingFlags.DeclaredOnly | 
								System.Reflection.BindingFlags.Instance | 
								System.Reflection.BindingFlags.Public |
								System.Reflection.BindingFlags.NonPublic,
								null, null, args) ;
						
						// A type that constructs but does not derive from Entity yields null here
						// rather than an exception, so callers of either overload must handle a
						// null result.
						Entity entity = iChoice as Entity;
						return entity;
				}

				#region Entity Factories
				/// <summary>
				/// These call constructors directly, so a missing or renamed type fails at compile
				/// time, whereas the string overload fails only when it runs.
				/// </summary>
				public virtual Customer CreateCustomer() {return new Customer();}
				public virtual Supplier CreateSupplier() {return new Supplier();}

				public virtual SubscriberGroup CreateSubscriberGroup() {return new SubscriberGroup();}
				public virtual Event CreateEvent() {return new Event();}
				public virtual Club CreateClub() {return new Club();}
				public virtual GroupMembership CreateGroupMembership() {return new GroupMembership();}
				public virtual EventRSVP CreateEventRSVP() {return new EventRSVP();}
				public virtual ClubMembership CreateClubMembership() {return new ClubMembership();}
				public virtual Product CreateProduct() {return new Product();}
				public virtual ProductSupplier CreateProductSupplier() {return new ProductSupplier();}
				public virtual ProductClass CreateProductClass() {return new ProductClass();}
				public virtual ProductVariant CreateProductVariant() {return new ProductVariant();}
				public virtual Department CreateDepartment() {return new Department();}
				public virtual Category CreateCategory() {return new Category();}
				public virtual DepartmentCategory CreateDepartmentCategory() {return new DepartmentCategory();}
				public virtual SalesOrder CreateSalesOrder() {return new SalesOrder();}
				public virtual OrderLine CreateOrderLine() {return new OrderLine();}
				public virtual OrderGroup CreateOrderGroup() {return new OrderGroup();}
				public virtual OrderTemplate CreateOrderTemplate() {return new OrderTemplate();}
				public virtual OrderTemplateLine CreateOrderTemplateLine() {return new OrderTemplateLine();}
				public virtual OrderException CreateOrderException() {return new OrderException();}
				public virtual ShippingCarrier CreateShippingCarrier() {return new ShippingCarrier();}
				public virtual ShippingService CreateShippingService() {return new ShippingService();}
				public virtual ShippingRateSchedule CreateShippingRateSchedule() {return new ShippingRateSchedule();}
				public virtual Location CreateLocation() {return new Location();}
				public virtual TaxGroup CreateTaxGroup() {return new TaxGroup();}
				public virtual Tax CreateTax() {return new Tax();}
				public virtual ZoneGroup CreateZoneGroup() {return new ZoneGroup();}
				public virtual Zone CreateZone() {return new Zone();}
				public virtual PhysicalInventory CreatePhysicalInventory() {return new PhysicalInventory();}
				public virtual PhysicalInventoryEntry CreatePhysicalInventoryEntry() {return new PhysicalInventoryEntry();}
				public virtual PurchaseOrder CreatePurchaseOrder() {return new PurchaseOrder();}
				public virtual PurchaseOrderLine CreatePurchaseOrderLine() {return new PurchaseOrderLine();}
				public virtual TransactionBatch CreateTransactionBatch() {return new TransactionBatch();}
				/// <summary>
				/// The base AccountMap and the four TypeSpecificMap subclasses each have a creator;
				/// TypeSpecificMap has none because it is abstract.
				/// </summary>
				public virtual AccountMap CreateAccountMap() {return new AccountMap();}
				public virtual SimpleAccountMap CreateSimpleAccountMap() {return new SimpleAccountMap();}
				public virtual ItemAccountMap CreateItemAccountMap() {return new ItemAccountMap();}
				public virtual TaxAccountMap CreateTaxAccountMap() {return new TaxAccountMap();}
				public virtual TenderAccountMap CreateTenderAccountMap() {return new TenderAccountMap();}
				public virtual Tender CreateTender() {return new Tender();}
				public virtual LoyaltyProgram CreateLoyaltyProgram() {return new LoyaltyProgram();}
				public virtual DiscountRule CreateDiscountRule() {return new DiscountRule();}
				public virtual ReasonCode CreateReasonCode() {return new ReasonCode();}
				public virtual LoyaltyDiscountAssoc CreateLoyaltyDiscountAssoc() {return new LoyaltyDiscountAssoc();}
				public virtual CustomerRuleAssoc CreateCustomerRuleAssoc() {return new CustomerRuleAssoc();}
				public virtual ProductAlias CreateProductAlias() {return new ProductAlias();}
				public virtual Transaction CreateTransaction() {return new Transaction();}
				public virtual TransactionEntry CreateTransactionEntry() {return new TransactionEntry();}
				#endregion
		}
}
