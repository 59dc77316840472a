extern alias Z003;

using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Xunit;
using ZENSALIX_DataLayer;
using Z003::ZalsaTix;

namespace ZalsaTix.Tests
{
    // Tests that set environment variables share one collection, so they run one at a time.
    [Collection("Environment")]
    public class Status003Tests
    {
        [Fact]
        public async Task RunAsync_WritesGatewayStatusToRecentUnfinishedOrdersOfBothTables()
        {
            using var gateway = TestGateway.Start(out string url);
            using var database = new TempDatabase();
            Environment.SetEnvironmentVariable("CCAvenue__StatusResponseUrl", url + "?");
            // 3005 is dated eight days back so that it falls outside the recent window; the other
            // rows share this timestamp.
            var now = DateTime.Now;
            using (var context = new DatabaseContext())
            {
                // Only 3001 (Pending), 3002 (Initiated) and 3003, which appears in both tables,
                // should change. 3004 is already Success, 3005 is too old and the last row has an
                // empty order number.
                context.StudentFeesPayment.AddRange(
                    new StudentFeesPayment { OrderId = "3001", OrderStatus = "Pending", CreatedDate = now },
                    new StudentFeesPayment { OrderId = "3003", OrderStatus = "Pending", CreatedDate = now },
                    new StudentFeesPayment { OrderId = "3004", OrderStatus = "Success", CreatedDate = now },
                    new StudentFeesPayment { OrderId = "3005", OrderStatus = "Pending", CreatedDate = now.AddDays(-8) },
                    new StudentFeesPayment { OrderId = "", OrderStatus = "Pending", CreatedDate = now });
                context.Payment.AddRange(
                    new Payment { OrderId = "3002", OrderStatus = "Initiated", CreatedDate = now },
                    new Payment { OrderId = "3003", OrderStatus = "Initiated", CreatedDate = now });
                context.SaveChanges();
            }

            // The job comes from the 003 host's services, so its registration and configuration
            // are used, including the variables set above.
            using var host = Z003::ZalsaTix.Program.CreateHostBuilder(new string[0]).Build();
            await host.Services.GetRequiredService<VerifyPaymentStatus>().RunAsync();

            using (var context = new DatabaseContext())
            {
                var rows = context.StudentFeesPayment.Select(r => new { r.OrderId, r.OrderStatus, r.PaymentResponse })
                    .Concat(context.Payment.Select(r => new { r.OrderId, r.OrderStatus, r.PaymentResponse }))
                    .ToList();
                // Five fee rows plus two payment rows: the job updates rows but adds none.
                Assert.Equal(7, rows.Count);
                foreach (var row in rows)
                {
                    // Both 3003 rows, one in each table, must be updated.
                    if (new[] { "3001", "3002", "3003" }.Contains(row.OrderId))
                    {
                        Assert.Equal("Awaited", row.OrderStatus);
                        Assert.Equal($"{{\"Order_No\":\"{row.OrderId}\",\"Order_Status\":\"Awaited\"}}", row.PaymentResponse);
                    }
                    else
                    {
                        Assert.NotEqual("Awaited", row.OrderStatus);
                        Assert.Null(row.PaymentResponse);
                    }
                }
            }
        }

        [Fact]
        public void UpdateDatabase_ThrowsOnAReplyThatIsNotJsonAndChangesNothingOnNull()
        {
            using var database = new TempDatabase();
            using var context = new DatabaseContext();
            context.Payment.Add(new Payment { OrderId = "3101", OrderStatus = "Pending", CreatedDate = DateTime.Now });
            context.SaveChanges();

            // The plain-text reply is not JSON, and ThrowsAny also accepts Newtonsoft's subclasses
            // such as JsonReaderException.
            Assert.ThrowsAny<JsonException>(() => VerifyPaymentStatus.UpdateDatabase(context, "3101", "Request refused"));
            // The JSON literal null gives no object, and the call must return without touching the
            // row.
            VerifyPaymentStatus.UpdateDatabase(context, "3101", "null");

            // A new context reads what was saved, so changes that are only tracked by the first
            // context cannot pass the check.
            using var after = new DatabaseContext();
            var payment = after.Payment.Single();
            Assert.Equal("Pending", payment.OrderStatus);
            Assert.Null(payment.PaymentResponse);
        }

        [Theory]
        [InlineData("09afAF", true)]
        [InlineData("", true)]
        [InlineData("12g4", false)]
        [InlineData("Order number missing", false)]
        public void IsHexString_AcceptsOnlyHexDigitsOfEitherCase(string input, bool expected) =>
            Assert.Equal(expected, VerifyPaymentStatus.IsHexString(input));
    }
}
