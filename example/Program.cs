// Example caller: opens the kiosk database named EfDbConnection in App.config, stores a few
// records of its own, then calls each job of the library once and prints what it returns.
using System;
using System.Linq;
using DatabaseService;

var now = DateTime.Now;
var sale = new Sale { TransactionDate = now.ToUniversalTime(), TransactionId = "EX-" + now.Ticks, GrandTotal = 3.50m, ProcessedDate = now };
sale.SaleItems.Add(new SaleItem { ProductCode = "COLA", ProductName = "Cola", ScannedBarcode = "SLOT-4", Quantity = 2, Price = 1.75m, Total = 3.50m });

using (var db = new EfDbContext())
{
    db.Sales.Add(sale);
    db.Bills.Add(new Bill { AcceptedDate = now, Denomination = 5m, CollectionDate = now });
    db.Products.Add(new Product { Code = "COLA", Name = "Cola", Price = 1.75m, LastUpdate = now });
    db.SaveChanges();
    // SaveChanges stores the sale and its item and fills in sale.Id, so the Id is printed only
    // after it.
    Console.WriteLine($"Stored sale {sale.Id} with {sale.SaleItems.Count} item(s); {db.Sales.Count()} sale(s) in the database");
}

// CreateNew returns true when the message is queued; for RECEIPTEMAIL the sale is written into the
// message body as its DTO, which the next block reads back.
Console.WriteLine("CreateNew(RECEIPTEMAIL): " + MessageExtension.CreateNew(MessageTypes.RECEIPTEMAIL, "customer@example.com", "Your receipt", sale: sale));
using (var db = new EfDbContext())
{
    // A fresh context reads the newest message by Id, which is the one just queued.
    Console.WriteLine("Queued body: " + db.Messages.OrderByDescending(m => m.Id).First().Body);
}
// Both report calls return DateTime.MinValue when no collected bill or processed sale exists.
Console.WriteLine("GetLastCollection: " + CollectionExtension.GetLastCollection());
Console.WriteLine("GetLastSalePostedDate: " + SaleExtension.GetLastSalePostedDate());

// The fill is set one second before the sale, so the sale stored above falls after it; sales are
// compared with the fill time converted to UTC, which is why TransactionDate was stored in UTC.
var slot = new PlanogramSlot { SlotNum = 4, ProductCode = "COLA", Par = 10, FillDate = now.AddSeconds(-1) };
// preSale counts the sale about to happen, so ToFillValue is one higher than without it.
var status = slot.CheckInventory(preSale: true);
Console.WriteLine($"CheckInventory(slot 4): product {status.POGSlotProduct?.Name}, to fill {status.ToFillValue}, out of stock {status.OutOfStock}");

using (var db = new EfDbContext())
{
    db.ClearContent();
    Console.WriteLine($"ClearContent: {db.Products.Count()} product(s), {db.Advertisements.Count()} advertisement(s), {db.DataFiles.Count()} data file(s) left");
}
