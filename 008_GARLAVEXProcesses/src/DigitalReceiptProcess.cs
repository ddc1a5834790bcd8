/*
 * Writes one digital receipt XML file per new transaction into the output queue. NewTransactions
 * supplies the transaction numbers, and DigitalReceiptDTO.Generate writes each file. When the
 * query returns no rows, the method returns early and skips UpdateTransactionDate.
 */
using System;
using System.Data;
using GARLAVEX.Platform;
using GARLAVEX.Platform.IO;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Framework;
using GARLAVEX.DTOs;
using GARLAVEX.Entities;

namespace GARLAVEX.Processes
{
	public class DigitalReceiptProcess : BusinessProcess
	{
		public const string FilePrefix = "DigitalReceipt_";

		public DigitalReceiptProcess()
		{
		}

		public override void Execute()
		{
			string[] columns = new string[]{ "TransactionNumber" };
			DataSet ds = BusinessRegistry.Factory.CreateTransaction().Query.NewTransactions( columns );
			if( ds == null || ds.Tables.Count < 1 || ds.Tables[0].Rows.Count < 1 )
				return;

			string outDir = GlobalRegistry.MachineConfig.OutQueue;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                DigitalReceiptDTO dto = new DigitalReceiptDTO();

                // The first column is converted to an int and used both as the BusinessId and in
                // the file name.
                int transId = Convert.ToInt32(row[0]);
                // OutQueue is joined directly to the name with no separator added, so transaction
                // 1234 becomes OutQueue + "DigitalReceipt_1234.xml".
                dto.Generate(new BusinessId( transId ), string.Format("{0}{1}{2}.xml", outDir, FilePrefix, transId));
            }

            // set the time marker.
            BusinessRegistry.Factory.CreateTransaction().Query.UpdateTransactionDate();
		}
	}
}
