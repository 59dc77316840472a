/*
 * Entity Framework Core context over SQL Server for student fee payments, payments and payment
 * transactions; its options come either from the caller or, when none are configured, from an
 * environment variable.
 */
using System;
using Microsoft.EntityFrameworkCore;

namespace ZENSALIX_DataLayer
{
    public class DatabaseContext : DbContext
    {
        public DatabaseContext(DbContextOptions<DatabaseContext> options): base(options)
        {
            
        }

        /// <summary>
        /// Leaves the options unconfigured, so OnConfiguring must supply the SQL Server connection.
        /// </summary>
        public DatabaseContext()
        {
        }

        public DbSet<StudentFeesPayment> StudentFeesPayment { get; set; }

        public DbSet<Payment> Payment { get; set; }

        public DbSet<PaymentTransaction> PaymentTransactions { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Without options handed in, the connection string is the one 003 reads from the
            // environment.
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseSqlServer(Environment.GetEnvironmentVariable("ConnectionStrings__DatabaseConnection"));
            }
        }
    }
}
