/*
 * Finds the newest bill collection date, the latest non-null CollectionDate across all bills. Each
 * call opens and disposes its own context; when no bill has been collected, or the query fails, it
 * returns the UTC-marked minimum date, so a caller cannot tell an empty table from a database
 * error.
 */
using System;
using System.Linq;

namespace DatabaseService
{
    using NLog;

    public static class CollectionExtension
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static DateTime GetLastCollection()
        {
            // MinValue marked as UTC stands for "never collected"; converting it would move it west of UTC.
            DateTime lastCollectionDate = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
            try
            {
                using (var db = new EfDbContext())
                {
                    var lastBill = db.Bills.Where(b => b.CollectionDate != null).OrderByDescending(b => b.CollectionDate).FirstOrDefault();
                    if (lastBill != null)
                    {
                        // The query keeps only non-null collection dates, so this cast cannot
                        // throw.
                        lastCollectionDate = (DateTime)lastBill.CollectionDate;
                    }
                }
            }
            catch(Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }
            return lastCollectionDate;
        }
    }
}
