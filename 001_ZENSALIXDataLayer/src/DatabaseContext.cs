using Microsoft.EntityFrameworkCore;

namespace ZENSALIX_DataLayer
{
    /// <summary>
    /// Session type; options supplied by caller, no model configured here.
    /// </summary>
    public class DatabaseContext : DbContext
    {
        /// <summary>
        /// Typed options let DI resolve this context specifically.
        /// </summary>
        public DatabaseContext(DbContextOptions<DatabaseContext> options): base(options)
        {
            
        }
    }
}
