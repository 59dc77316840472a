/*
 * Asks a payment gateway for the status of each order in a fixed list, prints the result and saves
 * it as a new transaction row. RunAsync handles one order at a time, in list order. For each order
 * it waits for the status query, which encrypts the order number, sends it in a GET request, and
 * then decrypts and re-serializes the reply. It then opens a fresh database context just for that
 * one insert.
 */
using CCA.Util;
using ZENSALIX_DataLayer;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace ZalsaTix
{
    public class VerifyPaymentStatus
    {
        public async Task RunAsync()
        {
            var orderIds = new List<string> { "1021417", "1037231", "1034550", "1057117" };

            foreach (var orderId in orderIds)
            {
                var paymentStatus = await GetTransactionAndPaymentStatusAsync(orderId);
                Console.WriteLine(paymentStatus);

                // Each order gets its own context and save, so if one order throws, the loop stops
                // but rows already saved stay.
                using (var context = new DatabaseContext())
                {
                    UpdateDatabase(context, orderId, paymentStatus);
                }
            }
        }

        public async Task<string> GetTransactionAndPaymentStatusAsync(string orderNumber)
        {
            string key = "<WORKING_KEY>";
            string accessCode = "<ACCESS_CODE>";
            //Service URL to check Order Status
            string statusEnquiryCCAvenueUrl = Environment.GetEnvironmentVariable("CCAvenue__StatusEnquiryUrl") ?? "https://logintest.ccavenue.com/apis/servlet/DoWebTrans";
            
            string enquiryUrl = $"{statusEnquiryCCAvenueUrl}?request_type=JSON&command=orderStatusTracker";
            
            string encryptPostData = $"order_no={orderNumber}&reference_no=";
            
            CCACrypto ccaCrypto = new CCACrypto();
            // Only this query string is encrypted; the access code goes beside it in the URL as
            // plain text.
            string encRequestText = ccaCrypto.Encrypt(encryptPostData, key);
            string requestUrl = $"{enquiryUrl}&access_code={accessCode}&enc_request={encRequestText}";

            using HttpClient client = new HttpClient();
            HttpResponseMessage response = await client.GetAsync(requestUrl);
            string responseString = await response.Content.ReadAsStringAsync();
            
            // This stays null when the reply has no enc_response or the decrypted text has no
            // "Status", so a null status is printed and stored.
            string orderJsonStatus = null;
            if (responseString.Contains("enc_response"))
            {
                // The reply is form-encoded, such as "status=0&enc_response=ABC123".
                var paymentResponse = new ResponseJson { enc_response = HttpUtility.ParseQueryString(responseString)["enc_response"] };
                string decryptedResponse = ccaCrypto.Decrypt(paymentResponse.enc_response, key);
                
                IsHexString(decryptedResponse);
                if (decryptedResponse.Contains("Status"))
                {
                    var statusResponse = JsonSerializer.Deserialize<StatusJson>(decryptedResponse);
                    // System.Text.Json ignores properties that StatusJson does not map, so the
                    // stored JSON keeps only that type's fields.
                    orderJsonStatus = JsonSerializer.Serialize(statusResponse);
                    return orderJsonStatus;
                }
            }

            return orderJsonStatus;
        }

        public static void UpdateDatabase(DatabaseContext context, string orderNumber, string statusJson)
        {
            var transaction = new PaymentTransaction
            {
                OrderNo = orderNumber,
                StatusJson = statusJson,
                Date = DateTime.Now
            };

            // Add transaction to context
            context.PaymentTransactions.Add(transaction);
            context.SaveChanges();
        }

        public static bool IsHexString(string input)
        {
            // Odd-length input fails at once; otherwise the text must parse as hex into a 32-bit
            // int, e.g. "00FF" passes and "FFFFFFFFFF" overflows and fails.
            return (input.Length % 2) == 0 &&
                Int32.TryParse(input, System.Globalization.NumberStyles.HexNumber, null, out _);
        }
        
    }
}
