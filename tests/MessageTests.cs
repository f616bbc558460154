/*
 * Checks MessageExtension.CreateNew and Sale.ToSaleDTO against a sale stored by SavedSale. One
 * test queues one message of each type and checks where each argument lands: an equipment alert
 * carries the sale DTO in Sale, a receipt email carries it in Body and leaves Sale null, and an
 * SMS without a body stores an empty string. Another parses the DTO's JSON fields. A third expects
 * CreateNew to return false and store nothing for an empty or null subject or a recipient of the
 * wrong form.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DatabaseService.Tests
{
    public class MessageTests
    {
        /// <summary>
        /// Clears every table first, so each test starts with exactly this one sale and no
        /// messages.
        /// </summary>
        private static Sale SavedSale()
        {
            TestDatabase.Clear();
            // PaymentTypeId 3 comes out of the DTO as PlannedRemoteService; item quantities 2 and
            // 3 give TotalItemQty 5.
            var sale = new Sale { TransactionDate = new DateTime(2026, 5, 6, 7, 8, 9), TransactionId = "T-1", GrandTotal = 4.75m, PaymentTypeId = 3 };
            sale.SaleItems.Add(new SaleItem { ProductCode = "P1", Quantity = 2, Total = 3m });
            sale.SaleItems.Add(new SaleItem { ProductCode = "P2", Quantity = 3, Total = 1.75m });
            using (var db = new EfDbContext())
            {
                db.Sales.Add(sale);
                db.SaveChanges();
            }
            // The sale was saved, so it now carries its Id and items for ToSaleDTO.
            return sale;
        }

        [Fact]
        public void QueuesEachMessageTypeWithItsFields()
        {
            var sale = SavedSale();
            // Positional arguments are recipient, subject, body, sale and attachments; the alert
            // keeps "file-9" in Attachments.
            Assert.True(MessageExtension.CreateNew(MessageTypes.EQUIPMENTALERT, null, "Jam", "Motor 3", sale, "file-9"));
            Assert.True(MessageExtension.CreateNew(MessageTypes.RECEIPTEMAIL, "a@b.com", "Receipt", sale: sale));
            Assert.True(MessageExtension.CreateNew(MessageTypes.RECEIPTSMS, "555-123-4567", "Receipt"));
            Assert.True(MessageExtension.CreateNew(MessageTypes.EMAIL, "a@b.com", "Report", "Cash low"));

            using (var db = new EfDbContext())
            {
                var messages = db.Messages.OrderBy(m => m.Id).ToList();
                Assert.Equal(4, messages.Count);
                var alert = messages[0];
                Assert.Equal((int)MessageTypes.EQUIPMENTALERT, alert.MessageType);
                Assert.Null(alert.Recipient);
                Assert.Equal(("Jam", "Motor 3", "file-9"), (alert.Subject, alert.Body, alert.Attachments));
                Assert.Equal(sale.ToSaleDTO(), alert.Sale);
                var email = messages[1];
                Assert.Equal((int)MessageTypes.RECEIPTEMAIL, email.MessageType);
                Assert.Equal(("a@b.com", "Receipt", sale.ToSaleDTO()), (email.Recipient, email.Subject, email.Body));
                Assert.Null(email.Sale);
                var sms = messages[2];
                Assert.Equal((int)MessageTypes.RECEIPTSMS, sms.MessageType);
                Assert.Equal(("555-123-4567", ""), (sms.Recipient, sms.Body));
                Assert.Equal(("Report", "Cash low"), (messages[3].Subject, messages[3].Body));
                // Newly queued messages are not yet processed, so every ProcessedDate is null.
                Assert.All(messages, m => Assert.Null(m.ProcessedDate));
            }
        }

        [Fact]
        public void SaleDtoCarriesTheSaleAndItsItems()
        {
            var dto = JObject.Parse(SavedSale().ToSaleDTO());
            // The local transaction time is expected back as the DTO's TransDate.
            Assert.Equal(new DateTimeOffset(new DateTime(2026, 5, 6, 7, 8, 9)), (DateTimeOffset)dto["TransDate"]);
            Assert.Equal("T-1", (string)dto["TransID"]);
            Assert.Equal(5, (int)dto["TotalItemQty"]);
            Assert.Equal(3, (int)dto["PlannedRemoteService"]);
            Assert.Equal(4.75m, (decimal)dto["TotalDue"]);
            Assert.Equal(new[] { "P1", "P2" }, dto["LineItems"].Select(i => (string)i["ProductCode"]).ToArray());
        }

        [Fact]
        public void RejectsMissingSubjectAndInvalidRecipients()
        {
            var sale = SavedSale();
            Assert.False(MessageExtension.CreateNew(MessageTypes.EQUIPMENTALERT, null, "", sale: sale));
            Assert.False(MessageExtension.CreateNew(MessageTypes.EMAIL, "a@b.com", null));
            Assert.False(MessageExtension.CreateNew(MessageTypes.EMAIL, "not an address", "Report"));
            Assert.False(MessageExtension.CreateNew(MessageTypes.RECEIPTSMS, "call me", "Receipt"));
            using (var db = new EfDbContext())
            {
                // None of the four rejected calls may have stored a row.
                Assert.Empty(db.Messages);
            }
        }
    }
}
