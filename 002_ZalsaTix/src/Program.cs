/*
 * Builds a host from the command-line arguments with CreateHostBuilder, then runs the payment
 * status check for a fixed list of orders.
 */
using Microsoft.Extensions.Hosting;
using System;
using System.Threading.Tasks;

namespace ZalsaTix
{
    partial class Program
    {
        static async Task Main(string[] args)
        {
            // Initialize the host
            var hostBuilder = CreateHostBuilder(args);
            var verifyPaymentStatus = new VerifyPaymentStatus();
            await verifyPaymentStatus.RunAsync();
        }
    }
}
