/*
 * Reconciles recent unfinished payment records with a payment gateway. RunAsync collects order IDs
 * from the last seven days whose status is not "Success", asks the gateway for each order's status
 * through CallCCAvenueAPI, and passes any decrypted JSON reply to UpdateDatabase. UpdateDatabase
 * writes the new status and the raw reply to the matching rows in both tables. Orders are handled
 * one at a time on the single injected DatabaseContext, and a failed lookup returns an empty
 * string, so that order is skipped until a later run.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CCA.Util;
using ZENSALIX_DataLayer;
using ZENSALIX_Models.UtilityModel;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace ZalsaTix
{
    public class VerifyPaymentStatus
    {
        private readonly DatabaseContext _context;
        private readonly IConfiguration _configuration;

        public VerifyPaymentStatus(DatabaseContext context, IConfiguration configuration)
        {
            _context = context;
            _configuration = configuration;
        }

        /// <summary>
        /// Student fee orders are processed first, then general payments. An order ID in both lists
        /// is queried and saved twice, because UpdateDatabase touches both tables every time.
        /// </summary>
        public async Task RunAsync()
        {
            // Both ID lists are materialized before any update, so SaveChanges during the loops
            // never changes which orders are checked. EF Core's null semantics keep a null
            // OrderStatus in, as it is not "Success".
            var orderIdsFromStudentFeesPayment = _context.StudentFeesPayment.Where(r => (r.CreatedDate >= DateTime.Now.AddDays(-7)) && r.OrderStatus != "Success").Select(p => p.OrderId).ToList();

            var orderIdsFromPayment = _context.Payment.Where(r => (r.CreatedDate >= DateTime.Now.AddDays(-7)) && r.OrderStatus != "Success").Select(p => p.OrderId).ToList();

            foreach (var orderId in orderIdsFromStudentFeesPayment)
            {
                // Each call is awaited before the next, so one request and its SaveChanges finish
                // before the next order starts, and the shared context is never used concurrently.
                string status = await CallCCAvenueAPI(orderId);

                // An empty string stands for every failure inside CallCCAvenueAPI, so that order
                // keeps its old status and reply.
                if (!string.IsNullOrEmpty(status))
                {
                    UpdateDatabase(_context, orderId, status);
                }
            }

            foreach (var orderId in orderIdsFromPayment)
            {
                string status = await CallCCAvenueAPI(orderId);
                if (!string.IsNullOrEmpty(status))
                {
                    UpdateDatabase(_context, orderId, status);
                }
            }
        }

        /// <summary>
        /// The JSON body is encrypted with the configured working key and appended, with the access
        /// code and fixed command parameters, to the configured URL's query string for a POST with
        /// no body. The method returns the decrypted enc_response value, or an empty string when
        /// none can be obtained.
        /// </summary>
        private async Task<string> CallCCAvenueAPI(string orderNumber)
        {
            var workingKey = _configuration.GetValue<string>("CCAvenue:WorkingKey");
            var accessCode = _configuration.GetValue<string>("CCAvenue:AccessCode");
            var url = _configuration.GetValue<string>("CCAvenue:StatusResponseUrl");

            // For example, order "A1" serializes to {"reference_no":"A1"} before encryption.
            var jsonSendToPaymentGateway = JsonConvert.SerializeObject(new { reference_no = orderNumber });

            CCACrypto crypto = new();
            var encryptedData = crypto.Encrypt(jsonSendToPaymentGateway, workingKey);

            var fullUrl = url + "access_code=" + accessCode +
                        "&command=orderStatusTracker&request_type=JSON&response_type=JSON&version=1.2&enc_request=" +
                        encryptedData;

            using (HttpClient client = new HttpClient())
            {
                try
                {
                    var request = new HttpRequestMessage(HttpMethod.Post, fullUrl);
                    var response = await client.SendAsync(request);
                    response.EnsureSuccessStatusCode();

                    var result = await response.Content.ReadAsStringAsync();
                    // The reply is read as pairs split on '&' and then '='. For example,
                    // "status=0&enc_response=9F3A" yields the pair enc_response with value 9F3A,
                    // which is then decrypted.
                    var responseParameters = result.Split('&');

                    foreach (var parameter in responseParameters)
                    {
                        var keyValue = parameter.Split('=');

                        if (keyValue[0] == "enc_response")
                        {
                            var encryptedResponse = keyValue[1].Trim();
                            // Only an all-hex value goes to Decrypt. Any other value, such as a
                            // plain-text message, is logged, and the loop moves on to the next
                            // pair.
                            if (IsHexString(encryptedResponse))
                            {
                                try
                                {
                                    // The first enc_response that decrypts ends the method. If
                                    // Decrypt throws, the error is logged and the remaining pairs
                                    // are still examined.
                                    var responseString = crypto.Decrypt(encryptedResponse, workingKey);
                                    return responseString;
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("Error during decryption: " + ex.Message);
                                }
                            }
                            else
                            {
                                Console.WriteLine("Received non-encrypted response: " + encryptedResponse);
                            }
                        }
                        else
                        {
                            Console.WriteLine("Received response parameter: " + keyValue[0] + " = " + keyValue[1]);
                        }
                    }
                }
                catch (HttpRequestException e)
                {
                    Console.WriteLine("HTTP Request Error: " + e.Message);
                }
                catch (Exception e)
                {
                    Console.WriteLine("General Error: " + e.Message);
                }
            }
            // Reached after a logged HTTP error, including a non-success status from
            // EnsureSuccessStatusCode, or any other exception, and also when no pair decrypts.
            return string.Empty;
        }

        /// <summary>
        /// Copies order_status and the full reply text onto the first row with this order ID in
        /// each table, then commits both in one SaveChanges. If neither table has the order,
        /// nothing is saved, but the message is still printed.
        /// </summary>
        public static void UpdateDatabase(DatabaseContext context, string orderNumber, string statusJson)
        {
            var status = JsonConvert.DeserializeObject<OrderStatus>(statusJson);
            // Catches a reply that deserializes to null, such as the literal "null". Malformed
            // JSON throws from DeserializeObject instead and propagates out through RunAsync.
            if (status == null)
            {
                Console.WriteLine($"Failed to deserialize status for OrderNo {orderNumber}");
                return;
            }
            string newStatus = status.order_status;

            // Update StudentFeesPayment
            var studentPayment = context.StudentFeesPayment.FirstOrDefault(r => r.OrderId == orderNumber);
            if (studentPayment != null)
            {
                studentPayment.OrderStatus = newStatus;
                studentPayment.PaymentResponse = statusJson;
                // Update marks every property of the entity as modified, not only the two that
                // were assigned.
                context.StudentFeesPayment.Update(studentPayment);
            }

            // Update Payment
            var paymentOrder = context.Payment.FirstOrDefault(r => r.OrderId == orderNumber);
            if (paymentOrder != null)
            {
                paymentOrder.OrderStatus = newStatus;
                paymentOrder.PaymentResponse = statusJson;
                context.Payment.Update(paymentOrder);
            }

            context.SaveChanges();
            Console.WriteLine($"Order updated for OrderNo {orderNumber} in tables.");
        }

        /// <summary>
        /// Accepts only 0-9, a-f and A-F. An empty string has no rejecting character and returns
        /// true, so an empty enc_response still reaches Decrypt.
        /// </summary>
        public static bool IsHexString(string input)
        {
            foreach (char c in input)
            {
                bool isHex = c >= '0' && c <= '9' ||
                            c >= 'a' && c <= 'f' ||
                            c >= 'A' && c <= 'F';
                if (!isHex)
                {
                    return false; // Character is not a valid hex digit
                }
            }
            return true; // All characters are valid hex digits
        }
    }
}
