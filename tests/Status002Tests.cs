extern alias Z002;

using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZENSALIX_DataLayer;
using Z002::ZalsaTix;

namespace ZalsaTix.Tests
{
    // Tests that set environment variables share one collection, so they run one at a time.
    [Collection("Environment")]
    public class Status002Tests
    {
        [Fact]
        public async Task RunAsync_StoresTheStatusOfEachFixedOrder()
        {
            using var gateway = TestGateway.Start(out string url);
            using var database = new TempDatabase();
            Environment.SetEnvironmentVariable("CCAvenue__StatusEnquiryUrl", url);

            await new VerifyPaymentStatus().RunAsync();

            using var context = new DatabaseContext();
            var rows = context.PaymentTransactions.OrderBy(t => t.Id).ToList();
            // Read in Id order, the rows must hold these four orders in this sequence.
            Assert.Equal(new[] { "1021417", "1037231", "1034550", "1057117" }, rows.Select(t => t.OrderNo));
            Assert.All(rows, t => Assert.Equal($"{{\"Order_No\":\"{t.OrderNo}\",\"Order_Status\":\"Awaited\"}}", t.StatusJson));
        }

        /// <summary>
        /// abc fails on its odd length, and 1234567890 on its ten digits, two more than 32 bits
        /// hold.
        /// </summary>
        [Theory]
        [InlineData("abc", false)]
        [InlineData("1234567890", false)]
        [InlineData("1a2B", true)]
        public void IsHexString_NeedsEvenLengthHexWithin32Bits(string input, bool expected) =>
            Assert.Equal(expected, VerifyPaymentStatus.IsHexString(input));
    }
}
