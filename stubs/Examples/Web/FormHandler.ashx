<%@ WebHandler Language="C#" Class="FormHandler" %>
// Form handler for the CPostForm example: answers SUCCESS to a posted form that has an OrderId field,
// FAILURE to anything else.
using System.Web;

public class FormHandler : IHttpHandler
{
	public bool IsReusable { get { return true; } }

	public void ProcessRequest(HttpContext context)
	{
		context.Response.ContentType = "text/plain";
		bool order = context.Request.HttpMethod == "POST" && !string.IsNullOrEmpty(context.Request.Form["OrderId"]);
		context.Response.Write(order ? "SUCCESS" : "FAILURE");
	}
}
