/*
 * Works out how many units a planogram slot needs refilled and whether that reaches its par level.
 * CheckInventory adds up the quantities of every sale item, in sales after the slot's fill date,
 * whose scanned barcode contains the slot number, and adds 1 ahead of a sale. It flags out of
 * stock when that count meets Par, and returns the count together with the slot's product in a
 * PARInventoryStatus. On a failure the error is logged and whatever was filled in so far is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DatabaseService
{
    using NLog;

    /// <summary>
    /// Result of CheckInventory; it starts as in stock, with ToFillValue 0 or 1 and no product.
    /// </summary>
    public class PARInventoryStatus
    {
        public bool OutOfStock { get; set; }
        public int ToFillValue { get; set; }
        public Product POGSlotProduct { get; set; }
    }

    public static class PARInventoryExtension
    {
        static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// A null pogItem returns the starting values unchanged. preSale counts the unit about to
        /// be sold: with Par 5 and 4 units sold since the fill, preSale true gives ToFillValue 5
        /// and OutOfStock true, while false gives 4 and false.
        /// </summary>
        public static PARInventoryStatus CheckInventory(this PlanogramSlot pogItem, bool preSale = false)
        {
            PARInventoryStatus parInventoryStatus = new PARInventoryStatus
            {
                OutOfStock = false,
                ToFillValue = preSale == true ? 1 : 0,
                POGSlotProduct = null,
            };

            try
            {
                using (var db = new DatabaseService.EfDbContext())
                {
                    if(pogItem != null)
                    {
                        // Get Product Info
                        parInventoryStatus.POGSlotProduct = db.Products.Where(x => x.Code == pogItem.ProductCode).FirstOrDefault();
                        
                        // Validate fill datetime against sales records
                        DateTime lastFillDate = pogItem.FillDate.ToUniversalTime();
                        // FillDate is turned into UTC before comparing, which assumes
                        // TransactionDate is stored in UTC; all sales after the fill are loaded
                        // with their items, for every slot.
                        List<DatabaseService.Sale> fillCheckSales = db.Sales.Include("SaleItems").Where(x => x.TransactionDate > lastFillDate).ToList();
                        if (fillCheckSales.Count() > 0)
                        {
                            foreach (DatabaseService.Sale sale in fillCheckSales)
                            {
                                foreach (DatabaseService.SaleItem item in sale.SaleItems)
                                {
                                    if (item.ScannedBarcode != null)
                                    {
                                        // The slot number must stand in the barcode as a whole
                                        // number, so slot 1 does not match "12".
                                        if (Regex.IsMatch(item.ScannedBarcode, "(?<![0-9])0*" + pogItem.SlotNum + "(?![0-9])"))
                                        {
                                            // Example: slot 7 matches "A07B" and "07", since
                                            // leading zeros are allowed, but not "17" or "70";
                                            // each matching item adds its whole Quantity.
                                            parInventoryStatus.ToFillValue += item.Quantity;
                                        }
                                    }
                                }
                            }
                        }
                        // Evaluate stock levels
                        if (parInventoryStatus.ToFillValue >= pogItem.Par)
                        {
                            // A count exactly equal to Par already counts as out of stock.
                            parInventoryStatus.OutOfStock = true;
                        }
                    }
                }
                                
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An exception was thrown while attempting to get PAR fill value");
            }

            return parInventoryStatus;
        }
    }
}
