<%@ Page Language="C#" %>
<%@ Register TagPrefix="garlavex" Namespace="GARLAVEX.Platform.UI.Controls" Assembly="VSFBase" %>
<%-- Example page for part 005's CheckedTextBox: clicking its box or its text posts the page back
     and toggles the checked state (Images/ holds its two images, blank placeholders). --%>
<script runat="server">
	// The control makes its buttons when it starts; text given in the tag, before that, is not kept.
	void Page_PreRender(object sender, EventArgs e)
	{
		GiftWrap.Text = "Gift wrap";
		State.Text = GiftWrap.Checked ? "checked" : "unchecked";
	}
</script>
<html>
<body>
<form runat="server">
<garlavex:CheckedTextBox id="GiftWrap" runat="server" />
<p>Gift wrap is <asp:Label id="State" runat="server" />.</p>
</form>
</body>
</html>
