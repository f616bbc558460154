using System.Linq;
using DatabaseService;
using Xunit;

// The tests share one database file, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DatabaseService.Tests
{
    internal static class TestDatabase
    {
        /// <summary>Empties every table of the migrated database.</summary>
        public static void Clear()
        {
            using (var db = new EfDbContext())
            {
                var tables = db.Database.SqlQuery<string>("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'").ToList();
                db.Database.ExecuteSqlCommand(string.Concat(tables.Select(t => "DELETE FROM [" + t + "];")));
            }
        }
    }
}
