<%@ Page Language="C#" %>
<%@ Import Namespace="GARLAVEX.Platform.UI.Common" %>
<%-- Example page for part 005's CPostForm: builds a form in the request and posts it from the server
     to FormHandler.ashx on this server, which answers SUCCESS. --%>
<script runat="server">
	void Page_Load(object sender, EventArgs e)
	{
		CPostForm form = new CPostForm(Context, "order", new Uri(Request.Url, ResolveUrl("~/FormHandler.ashx")).ToString());
		form["OrderId"] = "1001";
		form["Note"] = "gift wrap & card";
		Posted.Text = Server.HtmlEncode(form.Text);
		Result.Text = form.Post() ? "SUCCESS" : "not accepted";
	}
</script>
<html>
<body>
<p>Posted <asp:Label id="Posted" runat="server" /> to FormHandler.ashx: <asp:Label id="Result" runat="server" />.</p>
</body>
</html>
