// Stand-in for the Central web service (CentralV6/Central.asmx), a server that can't be had here; not
// the real service. Only ProcessOrder is provided (the one operation the project calls, from 008's
// ProcessWebStorePayment with Action FinalizeOrder). It answers from the orders in the JSON file given
// with --orders, an array of
//   { "orderId": 1001, "siteId": 12, "siteKey": "...", "amount": 25.00, "status": "open" }
// FinalizeOrder on an open order whose siteId and siteKey match the request marks it "finalized"
// (adding "paid" = the request's Total and "finalizedAt"), saves the file and answers Success;
// an unknown order, a wrong site or key, an order that is not open, or another action answers Failure
// with the reason in TransInfo.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml;

namespace WebServicesStandIn;

sealed class Central(string ordersPath)
{
    public const string Namespace = "http://www.retail.example/CentralV6";
    public const string Path = "/CentralV6/Central.asmx";

    readonly object gate = new();

    /// <summary>COrderOut's fields (OrderID, TransInfo, ResultCode) for the request.</summary>
    public object Answer(XmlElement request)
    {
        if (request.LocalName != "ProcessOrder")
            throw new SoapFault("Client", $"the Central stand-in provides only ProcessOrder, not {request.LocalName}");
        var oin = Soap.Child(request, "OrderIn", Namespace) ?? throw new SoapFault("Client", "ProcessOrder without OrderIn");
        int orderId = XmlConvert.ToInt32(Soap.Text(oin, "OrderID") ?? "0");
        int siteId = XmlConvert.ToInt32(Soap.Text(oin, "SiteID") ?? "0");
        double total = XmlConvert.ToDouble(Soap.Text(oin, "Total") ?? "0");
        string action = Soap.Text(oin, "Action");
        string siteKey = Soap.Text(oin, "SiteKey");

        lock (gate)
        {
            var orders = JsonNode.Parse(File.ReadAllText(ordersPath))?.AsArray()
                         ?? throw new SoapFault("Server", "the orders file holds no array");
            var order = orders.OfType<JsonObject>().FirstOrDefault(o => (int?)o["orderId"] == orderId);
            if (order == null)
                return Out(0, $"Order {orderId} not found", "Failure");
            if ((int?)order["siteId"] != siteId || (string)order["siteKey"] != siteKey)
                return Out(0, $"Order {orderId} does not belong to site {siteId} with the given key", "Failure");
            if (action != "FinalizeOrder")
                return Out(orderId, $"Action {action} is not provided by this stand-in", "Failure");
            string status = (string)order["status"] ?? "open";
            if (status != "open")
                return Out(orderId, $"Order {orderId} is {status}", "Failure");

            order["status"] = "finalized";
            order["paid"] = total;
            order["finalizedAt"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
            string tmp = ordersPath + ".tmp";
            File.WriteAllText(tmp, orders.ToJsonString(new JsonSerializerOptions { WriteIndented = true }) + "\n");
            File.Move(tmp, ordersPath, true);
            decimal amount = (decimal?)order["amount"] ?? 0m;
            return Out(orderId, string.Format(CultureInfo.InvariantCulture,
                "Order {0} finalized: {1:0.00} received, order amount {2:0.00}", orderId, total, amount), "Success");
        }
    }

    static (string, string)[] Out(int orderId, string transInfo, string result) =>
        new[] { ("OrderID", XmlConvert.ToString(orderId)), ("TransInfo", transInfo), ("ResultCode", result) };
}
