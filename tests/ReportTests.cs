/*
 * Checks the report helpers on a cleared database. GetLastCollection and GetLastSalePostedDate
 * return DateTime.MinValue on an empty table and otherwise the latest CollectionDate or
 * ProcessedDate, skipping rows where it is unset. CheckInventory looks up the slot's product by
 * code, adds up quantities of sale items whose barcode reads as the slot number in sales made
 * after the fill time, and compares the result with Par. ClearContent removes advertisements, data
 * files, products and images while leaving settings in place.
 */
using System;
using System.Linq;
using Xunit;

namespace DatabaseService.Tests
{
    public class ReportTests
    {
        private static readonly DateTime Day = new DateTime(2026, 6, 1, 12, 0, 0);

        [Fact]
        public void LastCollectionIsTheNewestCollectedBill()
        {
            TestDatabase.Clear();
            // With no bills at all the result is DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, CollectionExtension.GetLastCollection());
            using (var db = new EfDbContext())
            {
                db.Bills.Add(new Bill { AcceptedDate = Day, Denomination = 5m, CollectionDate = Day.AddDays(1) });
                db.Bills.Add(new Bill { AcceptedDate = Day, Denomination = 5m, CollectionDate = Day.AddDays(2) });
                // This bill is the newest accepted one but was never collected, so it does not
                // count.
                db.Bills.Add(new Bill { AcceptedDate = Day.AddDays(3), Denomination = 10m });
                db.SaveChanges();
            }
            Assert.Equal(Day.AddDays(2), CollectionExtension.GetLastCollection());
        }

        [Fact]
        public void LastSalePostedDateIsTheNewestProcessedSale()
        {
            TestDatabase.Clear();
            Assert.Equal(DateTime.MinValue, SaleExtension.GetLastSalePostedDate());
            using (var db = new EfDbContext())
            {
                db.Sales.Add(new Sale { TransactionDate = Day, ProcessedDate = Day.AddHours(2) });
                db.Sales.Add(new Sale { TransactionDate = Day, ProcessedDate = Day.AddHours(1) });
                // The latest sale has no ProcessedDate and is ignored.
                db.Sales.Add(new Sale { TransactionDate = Day.AddHours(3) });
                db.SaveChanges();
            }
            Assert.Equal(Day.AddHours(2), SaleExtension.GetLastSalePostedDate());
        }

        [Fact]
        public void CheckInventoryCountsItemsSoldFromTheSlotSinceItsFill()
        {
            TestDatabase.Clear();
            var slot = new PlanogramSlot { SlotNum = 7, ProductCode = "P7", Par = 5, FillDate = Day };
            // Sales are compared with the fill time converted to UTC.
            var filled = Day.ToUniversalTime();
            using (var db = new EfDbContext())
            {
                db.Products.Add(new Product { Code = "P7", Name = "Seven", LastUpdate = Day });
                db.Sales.Add(new Sale { TransactionDate = filled.AddHours(-1), SaleItems = { new SaleItem { ScannedBarcode = "0007", Quantity = 10 } } });
                // Only "0007" counts here: "0008" is another slot and the item with no barcode
                // matches none.
                db.Sales.Add(new Sale { TransactionDate = filled.AddHours(1), SaleItems = { new SaleItem { ScannedBarcode = "0007", Quantity = 2 }, new SaleItem { ScannedBarcode = "0008", Quantity = 9 }, new SaleItem { Quantity = 1 } } });
                // Slot 17 is not slot 7.
                db.Sales.Add(new Sale { TransactionDate = filled.AddHours(1), SaleItems = { new SaleItem { ScannedBarcode = "17", Quantity = 9 } } });
                // "7" counts like "0007", while the earlier sale of 10 is before the fill and is
                // left out.
                db.Sales.Add(new Sale { TransactionDate = filled.AddHours(2), SaleItems = { new SaleItem { ScannedBarcode = "7", Quantity = 2 } } });
                db.SaveChanges();
            }

            var status = slot.CheckInventory();
            Assert.Equal("Seven", status.POGSlotProduct.Name);
            // 2 from "0007" plus 2 from "7" gives 4 sold since the fill; 4 is below Par 5, so the
            // slot is not out of stock.
            Assert.Equal(4, status.ToFillValue);
            Assert.False(status.OutOfStock);

            status = slot.CheckInventory(preSale: true);
            // preSale adds the sale in progress: 4 + 1 = 5, which equals Par 5, so OutOfStock
            // turns true.
            Assert.Equal(5, status.ToFillValue);
            Assert.True(status.OutOfStock);

            // An extension method can be called on a null slot; the result is then 1 to fill, not
            // out of stock, and no product.
            status = ((PlanogramSlot)null).CheckInventory(preSale: true);
            Assert.Equal((1, false, null), (status.ToFillValue, status.OutOfStock, status.POGSlotProduct));
        }

        [Fact]
        public void ClearContentRemovesAdvertisementsDataFilesProductsAndTheirImagesOnly()
        {
            TestDatabase.Clear();
            using (var db = new EfDbContext())
            {
                var file = db.DataFiles.Add(new DataFile { Id = "f", LastAccessed = DateTime.Now, Created = Day });
                db.Advertisements.Add(new Advertisement { Id = 1, DataFile = file, StartDate = Day, StartTime = Day, EndDate = Day, EndTime = Day });
                db.Products.Add(new Product { Code = "P1", LastUpdate = Day });
                db.ProductImages.Add(new ProductImage { DataFile = file, LastUpdate = Day });
                db.Settings.Add(new Setting { Name = "Kiosk", Value = "1" });
                db.SaveChanges();
                // ClearContent runs on the same context right after the save; a new context then
                // checks what is left.
                db.ClearContent();
            }
            using (var db = new EfDbContext())
            {
                Assert.Empty(db.Advertisements);
                Assert.Empty(db.DataFiles);
                Assert.Empty(db.Products);
                Assert.Empty(db.ProductImages);
                // Settings are not content and keep their row.
                Assert.Equal(1, db.Settings.Count());
            }
        }
    }
}
