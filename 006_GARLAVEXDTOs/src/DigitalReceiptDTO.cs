using System;
using System.Data;
using System.Text;
using System.Xml;
using GARLAVEX.Entities;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.DTOs
{
	// One receipt document per transaction: Receipt (TransactionNumber attribute) holding Items/Item
	// (ItemId, Quantity, Price, FullPrice) and Tenders/Tender (TenderId, Amount), in the column
	// order of ITransactionQuery.QueryTransactionEntries and QueryTenderEntries. The rows are not
	// entities, so this writes XML directly instead of through the DTO attribute maps.
	public class DigitalReceiptDTO
	{
		static readonly string[] ItemElements = new string[] { "ItemId", "Quantity", "Price", "FullPrice" };
		static readonly string[] TenderElements = new string[] { "TenderId", "Amount" };

		public void Generate(BusinessId transactionNumber, string path)
		{
			ITransactionQuery query = BusinessRegistry.Factory.CreateTransaction().Query;
			DataSet items = query.QueryTransactionEntries(null, transactionNumber);
			DataSet tenders = query.QueryTenderEntries(null, transactionNumber);

			XmlTextWriter writer = new XmlTextWriter(path, new UTF8Encoding());
			try
			{
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement("Receipt");
				writer.WriteAttributeString("TransactionNumber", transactionNumber.Value.ToString());
				WriteRows(writer, items, "Items", "Item", ItemElements);
				WriteRows(writer, tenders, "Tenders", "Tender", TenderElements);
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
			finally
			{
				writer.Close();
			}
		}

		static void WriteRows(XmlTextWriter writer, DataSet ds, string listName, string rowName, string[] elements)
		{
			writer.WriteStartElement(listName);
			if (ds != null && ds.Tables.Count > 0)
			{
				foreach (DataRow row in ds.Tables[0].Rows)
				{
					writer.WriteStartElement(rowName);
					for (int i = 0; i < elements.Length && i < row.ItemArray.Length; i++)
					{
						writer.WriteElementString(elements[i], Convert.ToString(row[i], System.Globalization.CultureInfo.InvariantCulture));
					}
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();
		}
	}
}
