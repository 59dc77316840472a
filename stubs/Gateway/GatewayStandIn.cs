// Stand-in for the CCAvenue payment gateway's status enquiry (/apis/servlet/DoWebTrans), which
// these machines cannot reach. It is a billing stand-in: it answers every order as unpaid
// ("Awaited"), on loopback only, in the gateway's form-encoded reply "status=0&enc_response=...".
// Start: dotnet run --project stubs/Gateway -- [prefix, default http://127.0.0.1:5080/] [working key]
using System;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using CCA.Util;

namespace Gateway
{
    public static class GatewayStandIn
    {
        public static async Task Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            Start(prefix, args.Length > 1 ? args[1] : "<WORKING_KEY>");
            Console.WriteLine("Gateway stand-in listening on " + prefix);
            await Task.Delay(Timeout.Infinite);
        }

        public static HttpListener Start(string prefix, string workingKey)
        {
            if (!new Uri(prefix).IsLoopback)
            {
                throw new ArgumentException("The gateway stand-in listens on loopback only, not on " + prefix);
            }
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Answer(await listener.GetContextAsync(), workingKey);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Gateway stand-in: " + e.Message);
                    }
                }
            });
            return listener;
        }

        private static void Answer(HttpListenerContext context, string workingKey)
        {
            if (context.Request.Url.AbsolutePath != "/apis/servlet/DoWebTrans")
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            var query = context.Request.QueryString;
            var crypto = new CCACrypto();
            string orderNumber = null;
            string error;
            try
            {
                orderNumber = OrderNumber(crypto.Decrypt(query["enc_request"], workingKey));
                error = string.IsNullOrEmpty(orderNumber) ? "Order number missing" : null;
            }
            catch (Exception)
            {
                error = "Request could not be decrypted or read";
            }

            string body;
            if (error != null)
            {
                body = "status=1&enc_response=" + error;
            }
            else
            {
                // Every order is answered as Awaited whatever its state, unlike the real gateway,
                // which reports each order's actual status.
                string reply = crypto.Encrypt(JsonSerializer.Serialize(new { Order_No = orderNumber, Order_Status = "Awaited" }), workingKey);
                body = "status=0&enc_response=" + reply;
            }
            Console.WriteLine($"Order '{orderNumber}': {error ?? "Awaited"}");

            context.Response.Close(Encoding.UTF8.GetBytes(body), false);
        }

        // A JSON request (version 1.2) names the order in reference_no, a form-encoded one in order_no.
        private static string OrderNumber(string request) =>
            request.TrimStart().StartsWith("{")
                ? JsonDocument.Parse(request).RootElement.GetProperty("reference_no").GetString()
                : HttpUtility.ParseQueryString(request)["order_no"];
    }
}
