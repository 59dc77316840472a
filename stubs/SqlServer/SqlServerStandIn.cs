// Stand-in for the SQL Server provider's UseSqlServer, for machines without SQL Server: a build with
// -p:SqlServer=stub takes it in place of the real package, and it opens the connection string in
// SQLite, whose tables are those of schema.sql beside this file.
namespace Microsoft.EntityFrameworkCore
{
    public static class SqlServerStandIn
    {
        public static DbContextOptionsBuilder UseSqlServer(this DbContextOptionsBuilder optionsBuilder, string connectionString) =>
            optionsBuilder.UseSqlite(connectionString);
    }
}
