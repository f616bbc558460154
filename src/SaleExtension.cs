/*
 * Finds the latest ProcessedDate across all sales, that is, the newest sale marked processed. Each
 * call opens its own context and, when no sale is processed or the query fails, returns
 * DateTime.MinValue marked UTC, the same value GetLastCollection uses for none.
 */
using System;
using System.Linq;

namespace DatabaseService
{
    using NLog;

    public static class SaleExtension
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static DateTime GetLastSalePostedDate()
        {
            DateTime lastProcessedDate = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
            try
            {
                using (var db = new EfDbContext())
                {
                    var sale = db.Sales.Where(s => s.ProcessedDate != null).OrderByDescending(s => s.ProcessedDate).FirstOrDefault();
                    if (sale != null)
                    {
                        lastProcessedDate = (DateTime)sale.ProcessedDate;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }
            return lastProcessedDate;
        }
    }
}
