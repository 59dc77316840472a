/*
 * Builds a generic host that reads appsettings.json from the application directory and then
 * environment variables, registers a SQL Server DatabaseContext and the VerifyPaymentStatus
 * worker, then resolves that worker from host.Services and awaits a single RunAsync before the
 * process exits.
 */
using System;
using System.Threading.Tasks;
using ZENSALIX_DataLayer;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace ZalsaTix
{
    internal class Program
    {
        private static async Task Main(string[] args)
        {
            var host = CreateHostBuilder(args).Build();
            var app = host.Services.GetRequiredService<VerifyPaymentStatus>();
            await app.RunAsync();
        }

        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .ConfigureAppConfiguration((hostingContext, config) =>
                {
                    // Anchoring to the executable's directory lets the required JSON file be found
                    // whatever the working directory is; because it is not optional, Build throws
                    // if it is missing.
                    config.SetBasePath(AppContext.BaseDirectory);
                    config.AddJsonFile("appsettings.json", optional: false, reloadOnChange: true);
                    // Added last, environment variables override matching JSON keys, including the
                    // connection string and the gateway settings read by VerifyPaymentStatus.
                    config.AddEnvironmentVariables();
                })
                .ConfigureServices((hostContext, services) =>
                {
                    var configuration = hostContext.Configuration;

                    services.AddDbContext<DatabaseContext>(
                        options => options.UseSqlServer(configuration.GetConnectionString("DatabaseConnection")),
                        ServiceLifetime.Scoped);

                    services.AddTransient<VerifyPaymentStatus>();
                });
    }
}
