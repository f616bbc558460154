/*
 * Checks the database layer against the kiosk.db file in two tests. The first deletes the file,
 * writes two numbered migration scripts and opens two contexts in turn. It expects the scripts to
 * run in number order and only once, user_version to end at the last script's number, a table for
 * each DbSet property, and stale data files purged unless an image or advertisement still refers
 * to them. The second stores rows in every entity set, reads them back through a new context, and
 * checks that removing a displayogram or a sale also removes its child rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace DatabaseService.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void MigratesAFreshFileInNumberOrderAndPurgesStaleDataFiles()
        {
            // File.Delete does not throw when the file is absent; a missing file makes the
            // migrations start from an empty database.
            File.Delete("kiosk.db");
            // "10.sql" sorts before "2.sql" by name; run by number, 2 creates the table 10 fills.
            File.WriteAllText("Database/Migrations/2.sql", "CREATE TABLE Steps (Num int); INSERT INTO Steps VALUES (2); PRAGMA user_version = 2;");
            // Each script sets user_version to its own number. If 10 ran before 2, its INSERT
            // would find no Steps table.
            File.WriteAllText("Database/Migrations/10.sql", "INSERT INTO Steps VALUES (10); PRAGMA user_version = 10;");
            // The finally removes both scripts even when an assertion fails, so they are not left
            // in the migrations folder.
            try
            {
                using (var db = new EfDbContext())
                {
                    // force: true runs the initializer even if EfDbContext was already initialized
                    // earlier in the process.
                    db.Database.Initialize(force: true);
                    // Last accessed two months ago against twenty days ago: the test expects the
                    // first purged and the second kept.
                    db.DataFiles.Add(new DataFile { Id = "stale", LastAccessed = DateTime.Now.AddMonths(-2), Created = DateTime.Now.AddMonths(-3) });
                    db.DataFiles.Add(new DataFile { Id = "recent", LastAccessed = DateTime.Now.AddDays(-20), Created = DateTime.Now.AddMonths(-3) });
                    // Stale files that an image or an advertisement still needs are kept.
                    var imageFile = db.DataFiles.Add(new DataFile { Id = "stale-image", LastAccessed = DateTime.Now.AddMonths(-2), Created = DateTime.Now.AddMonths(-3) });
                    var adFile = db.DataFiles.Add(new DataFile { Id = "stale-ad", LastAccessed = DateTime.Now.AddMonths(-2), Created = DateTime.Now.AddMonths(-3) });
                    db.ProductImages.Add(new ProductImage { DataFile = imageFile, LastUpdate = DateTime.Now });
                    db.Advertisements.Add(new Advertisement { Id = 1, DataFile = adFile, StartDate = DateTime.Now, StartTime = DateTime.Now, EndDate = DateTime.Now, EndTime = DateTime.Now });
                    // One SaveChanges stores the files together with the image and advertisement
                    // that refer to them through their navigation properties.
                    db.SaveChanges();
                }
                using (var db = new EfDbContext())
                {
                    // Initializing again on a file already at version 10 must not replay the
                    // scripts; the Steps check below would then show duplicates.
                    db.Database.Initialize(force: true);
                    var tables = db.Database.SqlQuery<string>("SELECT name FROM sqlite_master WHERE type = 'table'").ToList();
                    // DbSet<T> properties have the generic type name "DbSet`1"; each such property
                    // name must also be a table name.
                    foreach (var set in typeof(EfDbContext).GetProperties().Where(p => p.PropertyType.Name == "DbSet`1"))
                    {
                        Assert.Contains(set.Name, tables);
                    }
                    Assert.Equal(10, db.Database.SqlQuery<int>("PRAGMA user_version").Single());
                    // Rows are never deleted from Steps, so rowid order is insertion order and [2,
                    // 10] means script 2 ran first.
                    Assert.Equal(new[] { 2, 10 }, db.Database.SqlQuery<int>("SELECT Num FROM Steps ORDER BY rowid").ToArray());
                    // Ordering by Id gives the names alphabetically; only the unreferenced "stale"
                    // file is expected to be gone.
                    Assert.Equal(new[] { "recent", "stale-ad", "stale-image" }, db.DataFiles.OrderBy(f => f.Id).Select(f => f.Id).ToArray());
                }
            }
            finally
            {
                File.Delete("Database/Migrations/2.sql");
                File.Delete("Database/Migrations/10.sql");
            }
        }

        [Fact]
        public void StoresAndLoadsEveryEntitySet()
        {
            // Empties every table, so each Single() below sees only the row added in this test.
            TestDatabase.Clear();
            // One fixed time is used for every date so each read-back can be compared with
            // Assert.Equal.
            var when = new DateTime(2026, 3, 4, 5, 6, 7);
            using (var db = new EfDbContext())
            {
                // The same DataFile is shared by the advertisement and the product image below.
                var file = db.DataFiles.Add(new DataFile { Id = "file-1", Data = new byte[] { 1, 2, 3 }, LastAccessed = DateTime.Now, Created = when });
                db.Advertisements.Add(new Advertisement { Id = 42, DataFile = file, FileName = "ad.png", StartDate = when, StartTime = when, EndDate = when, EndTime = when, Attributes = "{\"loop\":true}" });
                db.Badges.Add(new Badge { BadgeNum = "B1", VendLimit = 3 });
                db.Balances.Add(new Balance { Amount = 12.34m, AccountId = "acct", LastUpdated = when, Created = when });
                db.Bills.Add(new Bill { AcceptedDate = when, Denomination = 5m, CollectionDate = when });
                db.Configs.Add(new Config { Shared = true, ConfigXml = "<c/>", LastUpdated = when });
                // The selections are added through the navigation collection and are saved
                // together with their parent.
                db.Displayograms.Add(new Displayogram { Days = "Mon", StartTime = when, EndTime = when, Selections = new List<DisplayogramSelection> { new DisplayogramSelection { ProductCode = "P1", Row = 1, Position = 2 }, new DisplayogramSelection { ProductCode = "P2", Row = 1, Position = 3 } } });
                db.Fingerprints.Add(new Fingerprint { Imported = true, Finger = new byte[] { 9 } });
                db.Languages.Add(new Language { Key = "Hello", Code = "en", Value = "Hello" });
                // Same Key with a different Code: the table must accept both rows, and two are
                // expected back.
                db.Languages.Add(new Language { Key = "Hello", Code = "fr", Value = "Bonjour" });
                db.Messages.Add(new Message { MessageTime = when, Subject = "s", Sale = "{}" });
                db.PlanogramSlots.Add(new PlanogramSlot { SlotNum = 7, Par = 4, Price = 1.5m, PriceStart = when, PriceEnd = when, FillDate = when, LastUpdate = when });
                // A null OriginalPrice must come back as null, so the column is nullable.
                db.Products.Add(new Product { Code = "P1", Price = 2.25m, OriginalPrice = null, LastUpdate = when });
                db.ProductImages.Add(new ProductImage { FileName = "p1.png", DataFile = file, LastUpdate = when });
                db.Reloads.Add(new Reload { Number = "R1", Amount = 20m, Start = when, End = when });
                // SaleItems = { ... } is a collection initializer: it calls Add on the collection
                // the Sale already holds rather than replacing it.
                db.Sales.Add(new Sale { TransactionDate = when, GrandTotal = 3.5m, SaleItems = { new SaleItem { ProductCode = "P1", Quantity = 2, Total = 3.5m }, new SaleItem { ProductCode = "P2", Quantity = 1 } } });
                db.Settings.Add(new Setting { Name = "Kiosk", Value = "1" });
                db.Transactions.Add(new Transaction { Amounts = "[1,2]", StartTime = when, EndTime = when });
                db.SaveChanges();
            }
            // A new context makes every read come from the database, not from objects the first
            // context still tracks.
            using (var db = new EfDbContext())
            {
                var ad = db.Advertisements.Include("DataFile").Single();
                Assert.Equal(42, ad.Id);
                Assert.Equal(new byte[] { 1, 2, 3 }, ad.DataFile.Data);
                Assert.Equal(when, ad.StartTime);
                Assert.Equal("{\"loop\":true}", ad.Attributes);
                Assert.Equal(3, db.Badges.Single().VendLimit);
                Assert.Equal(12.34m, db.Balances.Single().Amount);
                Assert.Equal(when, db.Bills.Single().CollectionDate);
                Assert.True(db.Configs.Single().Shared);
                Assert.Equal(new byte[] { 9 }, db.Fingerprints.Single().Finger);
                Assert.Equal("Bonjour", db.Languages.Single(l => l.Key == "Hello" && l.Code == "fr").Value);
                Assert.Equal(2, db.Languages.Count(l => l.Key == "Hello"));
                Assert.Equal("{}", db.Messages.Single().Sale);
                Assert.Equal(1.5m, db.PlanogramSlots.Single().Price);
                Assert.Null(db.Products.Single().OriginalPrice);
                // DataFileId was never set by hand; it is filled from the DataFile navigation on
                // save.
                Assert.Equal("file-1", db.ProductImages.Single().DataFileId);
                Assert.Equal(20m, db.Reloads.Single().Amount);
                // Find looks up by primary key, so Setting is keyed by Name.
                Assert.Equal("1", db.Settings.Find("Kiosk").Value);
                Assert.Equal("[1,2]", db.Transactions.Single().Amounts);
                var sale = db.Sales.Include("SaleItems").Single();
                Assert.Equal(3.5m, sale.GrandTotal);
                // Ordering by Id must give the quantities in the order the items were added: 2
                // then 1.
                Assert.Equal(new[] { 2, 1 }, sale.SaleItems.OrderBy(i => i.Id).Select(i => i.Quantity).ToArray());

                // Selections are loaded before the remove; the next context expects their rows
                // gone with the displayogram, and the sale items gone with the sale.
                var display = db.Displayograms.Include("Selections").Single();
                Assert.Equal(2, display.Selections.Count);
                db.Displayograms.Remove(display);
                db.Sales.Remove(sale);
                db.SaveChanges();
            }
            using (var db = new EfDbContext())
            {
                Assert.Empty(db.Displayograms);
                Assert.Empty(db.DisplayogramSelections);
                Assert.Empty(db.Sales);
                Assert.Empty(db.SaleItems);
            }
        }
    }
}
