using System;
using System.Web;

namespace GARLAVEX.Platform.UI.Common
{
	/// <summary>
	/// Builds a URL-encoded form body field by field and posts it to URL from the server side.
	/// </summary>
	public class CPostForm
	{
		HttpContext _currentHttpContext;
		string _strText;
		string _strURL;

		protected HttpContext  CurrentHttpContext{ get{ return _currentHttpContext;} set{_currentHttpContext = value;}}

		public string Text{ get{ return _strText;} set{_strText = value;}}
		public string URL{ get{ return _strURL;} set{_strURL = value;}}

		//Postselectforminfo provides public indexer for adding into the posted form
		public string this[string field] 
		{
			// Write-only indexer: form["name"] = value appends an encoded name=value pair, with no
			// check for duplicate names.
			set{AddField(field, value);}
		}
		
		//This is to be used on the receiving end to decode encoded fields	
		public static string DecodeField(HttpContext httpContext, string strEncoded)
		{	
			// Both helpers return null with no HttpContext, so fields cannot be added outside a
			// request.
			if (httpContext == null || httpContext.Server == null)
				return null;
			if (strEncoded == null || strEncoded.Length < 1)
				return null;
			return httpContext.Server.UrlDecode(strEncoded);
		}

		//This is to be used on the sending end to encode before put into html
		public static string EncodeField(HttpContext httpContext, string strDecoded)
		{	
			if (httpContext == null || httpContext.Server == null)
				return null;
			if (strDecoded == null || strDecoded.Length < 1)
				return null;
			return httpContext.Server.UrlEncode(strDecoded);
		}

		//AddField method concatenates fields as a query string format
		protected void AddField(string strField, string strValue)
		{
			if (strField != null && strField.Length > 0)
			{
				// Only the value is encoded; the field name is appended as given.
				string strEncoded = EncodeField(CurrentHttpContext, strValue);	//encode the value of the field
				// A null or empty value is dropped entirely, so the field does not appear in the
				// body at all.
				if (strEncoded != null && strEncoded.Length > 0)
				{
					// Joins pairs with "&": adding a=1 then b=2 gives "a=1&b=2".
					if (Text != "")
						Text += "&";
					Text += strField + "=" + strEncoded;	//query string format
				}
			}
		}

		//This method makes the client go to url in the page using post form with the posted fields
		public bool Post()
		{
			bool fResult = false;
			if (URL != null && URL.Length > 0)
			{
				System.Net.WebClient httpRequest = new System.Net.WebClient();
				if (httpRequest != null)
				{
					byte[] rgPostData = System.Text.Encoding.UTF8.GetBytes(Text);
					httpRequest.Headers.Add("Content-Type", "application/x-www-form-urlencoded" );
					// UploadData sends a POST; the result is true only when the whole reply is
					// exactly "SUCCESS" read as ASCII.
					byte[] rgHttpResponse = httpRequest.UploadData(URL, rgPostData);
					string strHttpResponse = System.Text.Encoding.ASCII.GetString(rgHttpResponse);
					if (strHttpResponse == "SUCCESS")
						fResult = true;
				}
			}
			return fResult;
		}
		/// <summary>
		/// strName is accepted but not stored.
		/// </summary>
		public CPostForm(HttpContext httpContext, string strName, string strURL)
		{
			CurrentHttpContext = httpContext;

			Text = "";
			URL = strURL;
		}
	}
}
