/*
 * Gives a default host builder, configured from environment variables and arguments.
 */
using Microsoft.Extensions.Hosting;

namespace ZalsaTix
{
    partial class Program
    {
        static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args);
    }
}
