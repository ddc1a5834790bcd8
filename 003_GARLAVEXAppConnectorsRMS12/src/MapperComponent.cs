/*
 * Converts field values between the RMS database layout and GARLAVEX entities, one mapping method
 * per field or relation. Every method branches on IsLoad. When it is true, the method turns stored
 * field values into entity properties or related entities; otherwise it writes entity values back
 * into the ref field arguments, and several methods act only on load. Relation methods reach the
 * entity under construction through Handler.Entity, load the related record through
 * BusinessRegistry.Factory and attach it only when that load succeeds. Tax groups are cached in a
 * static list shared by all instances until ClearEntityCache drops it.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Resources;
using System.Text;
using System.Windows.Forms;

using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.IO;
using GARLAVEX.Platform.DB;
using GARLAVEX.Entities;

using EVTRMSWrapper;

namespace GARLAVEX.AppConnectors.RMS12 {
	public class MapperComponent : GARLAVEX.Platform.MapperComponent {	

		/// <summary>
		/// Direction of every map call: true maps stored fields into the entity, false maps the
		/// entity back into the fields.
		/// </summary>
		public bool IsLoad;
		/// <summary>
		/// Supplies the entity being mapped as Handler.Entity; the methods that read it need
		/// Handler assigned first, and only TaxIdMap checks Handler itself for null.
		/// </summary>
		public MapHandler Handler = null;

		// Subsidiary entities
		public static ArrayList _categories = null;
		/// <summary>
		/// Static, so one list of all tax groups is shared by every instance and lives until
		/// ClearEntityCache resets it.
		/// </summary>
		public static ArrayList _taxGroups = null;

		#region Field and Entity Map Methods

		/// <summary>
		/// On load the collection is always replaced, so a null or empty fieldXml yields an empty
		/// collection; on save fieldXml starts as null and stays null for a null or empty
		/// collection. Only the name NotesHistoryDTO selects a DTO; any other name gives an empty
		/// collection on load and a null string on save.
		/// </summary>
		public void ConvertXmlMap(string dtoName, ref string fieldXml, ref EntityCollection collection) {

			if (IsLoad) {
				collection = new EntityCollection();

				// Convert xml string back into an entity collection
				if (fieldXml != null && fieldXml.Length > 0) {
                    // The stream is sized eight above the string length, e.g. 108 for a
                    // 100-character string.
                    int capacity = fieldXml.Length + 8;
                    Stream fieldStream = new CustomStream(capacity);

					if (fieldStream != null) {
						// Convert the stored string into a stream
						StrUtil.StringToStream(fieldXml, fieldStream);

						// Read entities from the stream
						DTO targetDTO = null;
                        if (dtoName == "NotesHistoryDTO") {
                            targetDTO = new NotesHistoryDTO();
                        }
                        if (targetDTO != null) {
                            // The DTO tells ReadEntitiesFromStream which entity layout to read
                            // from the stream.
                            collection = DataTasks.ReadEntitiesFromStream(fieldStream, ref targetDTO);
                        }
					}
				}
			} else {
				fieldXml = null;

				// Convert entity collection to xml string
				if (collection != null && collection.Count > 0) {
                    Stream fieldStream = new CustomStream();

                    if (fieldStream != null) {
                        DTO targetDTO = null;
                        if (dtoName == "NotesHistoryDTO") {
                            targetDTO = new NotesHistoryDTO();
                        }
                        if (targetDTO != null) {
				            DataTasks.WriteEntitiesToStream(collection, fieldStream, ref targetDTO, false);

				            // Now convert the stream to a string
				            StringBuilder sb = new StringBuilder();
				            StrUtil.StreamToString(fieldStream, sb);
				            fieldXml = sb.ToString();
                            StrUtil.RemoveTrailingNewLine(ref fieldXml);
                        }
					}
				}
			}
		}

		
		/// <summary>
		/// Load copies up to three titles into the collection, one slot per dimension, with null
		/// titles becoming empty strings; e.g. numDimensions 2 gives [title1, title2], and slots
		/// past the third are never written. Save does the reverse: numDimensions becomes the
		/// collection count, and any missing or null entry among the first three becomes an empty
		/// string.
		/// </summary>
		public void ProductClassDimensionMap(ref ObjectCollection dimensions, 
                                             ref short numDimensions,
									         ref string title1,
									         ref string title2,
									         ref string title3) {	

			if (IsLoad) {
				if (dimensions == null)
					dimensions = new ObjectCollection();
				for (int i = 0; i < numDimensions; ++i) {
					if (i == 0) {
						dimensions[i] = ((title1 == null) ? "" : title1);
					} else if (i == 1) {
						dimensions[i] = ((title2 == null) ? "" : title2);
					} else if (i == 2) {
						dimensions[i] = ((title3 == null) ? "" : title3);
					}
				}
			} else {
				int count = (dimensions == null) ? 0 : dimensions.Count;
				numDimensions = (short) count;
                title1 = (count > 0 && dimensions[0] != null) ? (string) dimensions[0] : "";
                title2 = (count > 1 && dimensions[1] != null) ? (string) dimensions[1] : "";
                title3 = (count > 2 && dimensions[2] != null) ? (string) dimensions[2] : "";
			}
		}

		
		/// <summary>
		/// Load always writes all three slots, passing each non-null value through
		/// StrUtil.SafeString and turning null into an empty string. Save reads the first three
		/// entries, with an empty string for any missing or null one, so a one-entry collection
		/// gives value2 and value3 as empty.
		/// </summary>
		public void ProductVariantMap(ref ObjectCollection variantValues,
									  ref string value1,
									  ref string value2,
									  ref string value3) {

			if (IsLoad) {
                if (variantValues == null)
					variantValues = new ObjectCollection();
				string strValue1 = ((value1 == null) ? "" : StrUtil.SafeString(value1));
				variantValues[0] = strValue1;
				string strValue2 = ((value2 == null) ? "" : StrUtil.SafeString(value2));
				variantValues[1] = strValue2;
				string strValue3 = ((value3 == null) ? "" : StrUtil.SafeString(value3));
				variantValues[2] = strValue3;
			} else {
                int count = (variantValues == null) ? 0 : variantValues.Count;
                value1 = (count > 0 && variantValues[0] != null) ? (string) variantValues[0] : "";
                value2 = (count > 1 && variantValues[1] != null) ? (string) variantValues[1] : "";
                value3 = (count > 2 && variantValues[2] != null) ? (string) variantValues[2] : "";
			}
		}


        /// <summary>
        /// Load only. Each id is resolved only while its GARLAVEX id is still 0 and the remote id
        /// is non-zero: the entity is loaded by remote id and its GarlavexId copied if present. A
        /// failed load or a null GarlavexId leaves the ref value at 0, and save leaves both
        /// unchanged.
        /// </summary>
        public void VariantIdMap(int productClassRemoteId, int productRemoteId, ref int productClassGarlavexId, ref int productGarlavexId) {
			if (IsLoad) {
				// Calculate the GARLAVEX product class
				if (productClassRemoteId != 0 && productClassGarlavexId == 0) {
					ProductClass pc = BusinessRegistry.Factory.CreateProductClass() as ProductClass;
					if (pc.Load(new BusinessId(productClassRemoteId)) && !BusinessId.NullId(pc.GarlavexId)) {
						productClassGarlavexId = pc.GarlavexId.Value;
					}
				}

				// Calulate the GARLAVEX product ID
				if (productRemoteId != 0 && productGarlavexId == 0) {
					Product prod = BusinessRegistry.Factory.CreateProduct() as Product;
					if (prod.Load(new BusinessId(productRemoteId)) && !BusinessId.NullId(prod.GarlavexId)) {
						productGarlavexId = prod.GarlavexId.Value;
					}
				}
			}
		}
		

		/// <summary>
		/// Field codes 1, 12, 13 and 14 pair with properties 1 to 4 in both directions, e.g. a
		/// stored 13 loads as 3 and 3 saves as 13. Any other value leaves the target argument as
		/// the caller passed it.
		/// </summary>
		public void PriceSourceMap(ref int levelProp, ref short levelField) {
			if (IsLoad) {
				switch (levelField) {
					case 1 :
						levelProp = 1;
						break;
					case 12 :
						levelProp = 2;
						break;
					case 13 :
						levelProp = 3;
						break;
					case 14 :
						levelProp = 4;
						break;
					default :
						break;
				}
			} else {
				switch (levelProp) {
					case 1 :
						levelField = 1;
						break;
					case 2 :
						levelField = 12;
						break;
					case 3 :
						levelField = 13;
						break;
					case 4 :
						levelField = 14;
						break;
					default :
						break;
				}
			}
		}

		
		public void PriceLevelMap(ref PriceLevel levelProp, ref short levelField) {
			if (IsLoad) {
                // Reset first so an unknown field value leaves the property at 0 instead of a
                // stale level; on save, an unknown level likewise becomes 0, the Base code.
                levelProp = (PriceLevel)0;
				// The four codes map one to one, so a loaded field 2 becomes Level2 and saves back
				// as 2.
				switch (levelField) {
					case 0:
                        levelProp = PriceLevel.Base;
						break;
					case 1:
						levelProp = PriceLevel.Level1;
						break;
					case 2:
						levelProp = PriceLevel.Level2;
						break;
					case 3:
						levelProp = PriceLevel.Level3;
						break;
					default:
						break;
				}
			} else {
				levelField = 0;
				switch (levelProp) {
                    case PriceLevel.Base:
						levelField = 0;
						break;
                    case PriceLevel.Level1:
						levelField = 1;
						break;
                    case PriceLevel.Level2:
						levelField = 2;
						break;
                    case PriceLevel.Level3:
						levelField = 3;
						break;
					default:
						break;
				}
			}
		}


		/// <summary>
		/// The database keeps only a closed flag. On load, a closed order marked Open is split
		/// by whether a transaction recalls this work order: Closed if one exists, NotProcessed
		/// if none does.
		/// </summary>
		public void OrderStatusMap(int idWorkOrder,
								   int salesChannel,
								   PaymentStatus paymentStatus,
								   ref OrderStatus orderStatus,
								   ref bool closedField) {

			if (IsLoad) {
				// Only a closed order whose status is Open is resolved here; any other combination
				// keeps the status it came in with.
				if (closedField && orderStatus == OrderStatus.Open) {
					// If the order is closed and status is paid but there isn't a Paid tender line for the 
					// given work order, then this is a new POS work order not yet picked up/shipped/delivered.
					const string transactionTable = "Transaction";
					// Counts Transaction rows with RecallType 4 whose RecallID is this work order;
					// the id is an int, so it is formatted straight into the clause.
					string transactionsQuery = string.Format(" WHERE RecallType=4 AND RecallID={0}",
															 idWorkOrder);
					using (DBRowCountQuery query = new DBRowCountQuery()) {
						int rows = query.GetRowCount(transactionTable, transactionsQuery);
						if (rows > 0) {
							orderStatus = OrderStatus.Closed;
						} else {
							orderStatus = OrderStatus.NotProcessed;
						}
					}
				}
			} else {
                // Only Open saves as open; every other status, including NotProcessed, saves
                // as closed.
                if (orderStatus == OrderStatus.Open) {
                    closedField = false;
                }
                else {
						closedField = true;
				}
			}
		}


		/// <summary>
		/// Type 2 is the only order type handled. SalesOrder and WorkOrder both save as 2 and always
		/// load back as SalesOrder; any other value is logged and then thrown.
		/// </summary>
		public void OrderTypeMap(ref OrderType orderType, ref int typeField) {
			if (IsLoad) {
				switch (typeField) {
					case 2:
						orderType = OrderType.SalesOrder;
						break;
					default:
						string m = string.Format("Unhandled Type Field {0} in Load!", typeField);
						// The error goes to the DataMapper log before the throw, so it is recorded
						// whatever the caller does with the exception.
						Logger.LogError(Logger.Logs.DataMapper, "MapComponent.OrderTypeMap()", null, this, m);
						throw new Exception(m);
				}
			} else {
				switch (orderType) {
					case OrderType.SalesOrder:
					case OrderType.WorkOrder:
						typeField = 2;
						break;
					default:
						string m = string.Format("Unhandled Order Type {0} in Save!", orderType);
						Logger.LogError(Logger.Logs.DataMapper, "MapComponent.OrderTypeMap()", null, this, m);
						throw new Exception(m);
				}
			}
		}


		/// <summary>
		/// Load only: when Handler.Entity is a SalesOrder and idCustomer is positive, the customer
		/// is loaded and its PersonSummary becomes the purchaser; a failed load leaves Purchaser
		/// unchanged.
		/// </summary>
		public void OrderPurchaserMap(int idCustomer) {
			if (IsLoad) {			
				if (Handler.Entity != null && idCustomer > 0) {
					SalesOrder so = Handler.Entity as SalesOrder;
					if (so != null) {
						Customer cust = BusinessRegistry.Factory.CreateCustomer() as Customer;
						if (cust.Load(new BusinessId(idCustomer))) {
							so.Purchaser = cust.PersonSummary;
						}
					}
				}
			}
		}


		/// <summary>
		/// Follows the same pattern as OrderPurchaserMap for the ship-to location, which is wrapped
		/// in a DeliveryReceiver before it is set as the order's recipient; ids of 0 or below are
		/// skipped.
		/// </summary>
		public void OrderRecipientMap(int idShipTo) {
			if (IsLoad) {			
				if (Handler.Entity != null && idShipTo > 0) {
					SalesOrder so = Handler.Entity as SalesOrder;
					if (so != null) {
						Location loc = BusinessRegistry.Factory.CreateLocation() as Location;
						if (loc.Load(new BusinessId(idShipTo))) {
							DeliveryReceiver dr = new DeliveryReceiver(loc);
							so.Recipient = dr;
						}
					}
				}
			}
		}

        /// <summary>
        /// Dropping both lists makes the next TaxIdMap call reload every tax group through GetAll.
        /// </summary>
        public override void ClearEntityCache() {
            _categories = null;
            _taxGroups = null;
        }

		/// <summary>
		/// Load only, for a Product entity and a positive id. The first call after a cache clear
		/// fetches all tax groups into the shared list, and later calls reuse it. The first group
		/// whose Id value matches is assigned; with no match the product's TaxGroup is left
		/// unchanged.
		/// </summary>
		public void TaxIdMap(int idTaxGroup) {
			if (IsLoad) {			
				if (Handler != null && idTaxGroup > 0) {
					Product prod = Handler.Entity as Product;
					if (prod != null) {
                        if (_taxGroups == null) {
                            // If GetAll returns null the cache stays null, so the next call tries
                            // the fetch again.
                            _taxGroups = ((TaxGroup) BusinessRegistry.Factory.CreateTaxGroup()).GetAll();
                        }
                        if (_taxGroups != null && _taxGroups.Count > 0) {
                            foreach (TaxGroup taxGroup in _taxGroups) {
                                if (taxGroup != null && taxGroup.Id != null && taxGroup.Id.Value == idTaxGroup) {
                                    prod.TaxGroup = taxGroup;
                                    break;
                                }
                            }
                        }
					}
				}
			}
		}


		/// <summary>
		/// Load treats any non-zero options value as true; save writes -1 for true and 0 for false,
		/// replacing the whole options value. For example, a stored 5 loads as true and then saves
		/// as -1.
		/// </summary>
		public void TaxOnMarginMap(ref bool taxOnMargin, ref int options) {
			if (IsLoad) {
				if (options == 0) {
					taxOnMargin = false;
				} else {
					taxOnMargin = true;
				}
			} else {
				if (taxOnMargin) {
					options = -1;
				} else {
					options = 0;
				}
			}
		}

		
		/// <summary>
		/// Load only, for a TaxGroup entity. The ten slots are read in order and zero ids are
		/// skipped; each tax that loads becomes an item printed on receipts. For example, ids 3, 0,
		/// 7 with the rest 0 give two items, tax 3 then tax 7, and a repeated id gives a repeated
		/// item.
		/// </summary>
		public void ReadTaxGroupItems(int taxId1, int taxId2, int taxId3, int taxId4, int taxId5,
									  int taxId6, int taxId7, int taxId8, int taxId9, int taxId10) {
			if (IsLoad && Handler.Entity != null) {
				TaxGroup eTaxGroup = Handler.Entity as TaxGroup;
				if (eTaxGroup != null) {
					EntityCollection groupItems = new EntityCollection();
					int[] ids = new int[] {taxId1, taxId2, taxId3, taxId4, taxId5, taxId6, taxId7, taxId8, taxId9, taxId10};
					foreach (int taxId in ids) {
						if (taxId != 0) {
							Tax tax = BusinessRegistry.Factory.CreateTax() as Tax;
							if (tax.Load(new BusinessId(taxId))) {
								TaxGroupItem newItem = new TaxGroupItem();
								newItem.Tax = tax;
								newItem.PrintOnReceipt = true;
								groupItems.Add(newItem);
							}
						}
					}
					// When no tax loads, the group's existing TaxGroupItems are kept rather than
					// replaced with an empty collection.
					if (groupItems.Count > 0) {
						eTaxGroup.TaxGroupItems = groupItems;
					}
				}
			}
		}


		/// <summary>
		/// Load only, for a ShippingRateSchedule entity; the id is not checked for zero here, and a
		/// failed zone load leaves ShipZone unchanged.
		/// </summary>
		public void ShipZoneMap(int zoneRemoteId) {
			if (IsLoad) {			
				if (Handler.Entity != null) {
					ShippingRateSchedule sched = Handler.Entity as ShippingRateSchedule;
					if (sched != null) {					
						Zone z = BusinessRegistry.Factory.CreateZone() as Zone;
						if (z.Load(new BusinessId(zoneRemoteId))) {
							sched.ShipZone = z;
						}
					}
				}
			}
		}


		/// <summary>
		/// Load only, for a PhysicalInventoryEntry entity; the product is attached only if it
		/// loads.
		/// </summary>
		public void InventoryProductMap(int idProduct) {
			if (IsLoad) {			
				if (Handler.Entity != null) {
					PhysicalInventoryEntry entry = Handler.Entity as PhysicalInventoryEntry;
					if (entry != null) {					
						Product prod = BusinessRegistry.Factory.CreateProduct() as Product;
						if (prod.Load(new BusinessId(idProduct))) {
							entry.InventoryProduct = prod;
						}
					}
				}
			}
		}


		/// <summary>
		/// Load only, for a PurchaseOrderLine entity; the line's POProduct is set to a new product,
		/// which Load then fills from idProduct.
		/// </summary>
		public void PurchaseOrderProductMap(int idProduct) {
			if (IsLoad) {			
				if (Handler.Entity != null) {
					PurchaseOrderLine orderLine = Handler.Entity as PurchaseOrderLine;
					if (orderLine != null) {					
						orderLine.POProduct = BusinessRegistry.Factory.CreateProduct() as Product;
						orderLine.POProduct.Load(new BusinessId(idProduct));
					}
				}
			}
		}

		/// <summary>
		/// Sets the item's price as the base price of the product being loaded; on save, the
		/// product's base price becomes the item's price.
		/// </summary>
		public void ProductPriceMap(ref decimal price) {
			// The entity is read before the direction check, so Handler must be set for both load
			// and save; a non-Product entity makes either direction do nothing.
			Product prod = Handler.Entity as Product;
			if (IsLoad) {
				if (prod != null) {
					// A new Price replaces any existing one, so after load only its Base is set.
					prod.Price = new Price();
					prod.Price.Base = new BusinessMoney(price);
				}
			} else if (prod != null && prod.Price != null && prod.Price.Base != null) {
				// If the product, its Price or its Base is null, price keeps the value the caller
				// passed.
				price = prod.Price.Base.Value;
			}
		}

		#endregion
		
    }
}
