using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// This entity represents a POS Button and its properties.
	/// </summary>
	public class POSButton : Entity
	{
		/// <summary>
		/// 20480 bytes; longer image files are cut off at this length.
		/// </summary>
		public const int MaxImageSize = 20 * 1024;
		public int SequenceNumber;
		public BusinessString Caption;
		public BusinessString Command;
		public BusinessString Description;
		public ButtonType ButtonType;
		public byte[] Image;   // 20K is Maximum allowed for transmition
		public int ImageSize;

		public POSButton()
		{
			Image = null;
			ImageSize = 0;
		}

		public override void Save ()
		{
			// The entity is saved first; the image column is then updated separately, so a failure
			// here leaves the base row saved without its picture.
			base.Save ();
			// This writes the image bytes out to Db and then clears the bytes before transmitting them 
			// to the Ev Service.  This is done because we want to keep large amounts of 
			// data from passing through the spanner and the database.
			if (Image == null || ImageSize == 0)
				return;

			DatabaseException ex;

			ImpersonationContext impersonator = null;
			// For interactive logons the query runs under the app's impersonation context and
			// throws if none is available.
			if (GlobalRegistry.AppConnector.InteractiveLogon)
			{
				impersonator = GlobalRegistry.AppConnector.ImpersonationContext;

				if (impersonator == null)
				{
					string message = "No impersonation context for Query";
					ex = new DatabaseException("POSButton.Save()", message);
					Logger.LogError(Logger.Logs.PosClient, "POSButton.Save()", null, this, ex);
					throw ex;
				}

				impersonator.Impersonate();
			}
			string queryString = null;
			SqlConnection conn = null;
			SqlCommand cmd = null;

			try
			{
				conn = new SqlConnection();
				conn.ConnectionString = GlobalRegistry.MachineConfig.ConnectionString;
				conn.Open();
				queryString = "Update CustomButtons set Picture=@Pic where ID=@ID";
				cmd = new SqlCommand(queryString, conn);
				// The parameter length is ImageSize, not the buffer length, so only the bytes read
				// are written.
				cmd.Parameters.Add("@Pic", SqlDbType.Image, ImageSize).Value = Image;
				cmd.Parameters.AddWithValue("@ID", Id.Value.ToString());
				cmd.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				// The SQL text is added to the logged message; the original exception is kept as
				// the inner exception.
				string message = "POSButton save query failed." + queryString;
				ex = new DatabaseException("POSButton.Save()", message, e);
				Logger.LogError(Logger.Logs.PosClient, "POSButton.Save()",  null, this, ex);
				throw ex;
			}
			finally
			{
				if (conn != null)
					conn.Close();
				// Impersonation is undone even when the query fails.
				if (impersonator != null)
					impersonator.Revert();
			}
		}

		public static POSButton CreatePOSButton(int seqNum, string cmdURL, string description, string imageFilePath)
		{
			POSButton b = new POSButton();

			b.Caption = new BusinessString("");
			b.Command = new BusinessString(cmdURL);
			b.Description = new BusinessString(description);
			b.ButtonType = ButtonType.Url;
			b.SequenceNumber = seqNum;

			BinaryReader br = null;
			FileStream fs = null;
			try
			{
				// open the file and get the image (stop reading when you hit max image size)
				// Read file from disk. If it fails, file doesn't exist or can't be opened.
				
				fs = File.OpenRead(imageFilePath);
				br = new BinaryReader(fs);
				// The buffer is always MaxImageSize long; ImageSize records how much of it is
				// valid.
				b.Image = new Byte[MaxImageSize];
				// A single Read call may return fewer bytes than the file holds, even when the
				// file is under the limit.
				b.ImageSize = br.Read(b.Image, 0, MaxImageSize);
				// An empty file leaves no image, so Save skips the database write.
				if (b.ImageSize == 0)
					b.Image = null;
			}
			catch(Exception)
			{
			}
			finally
			{
				if (br != null)
					br.Close();
				if (fs != null)
					fs.Close();
			}
			

			return b;
		}

	}
}
