namespace DatabaseService
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.ModelConfiguration.Conventions;
    using System.IO;
    using System.Linq;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using NLog;
    using Newtonsoft.Json;

    /// <summary>
    /// Each instance is a short-lived unit of work: the helpers in this namespace open one per call
    /// in a using block.
    /// </summary>
    public class EfDbContext : DbContext
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The raw SQL in ClearContent and Migrate names tables directly, so Advertisements,
        /// ProductImages, DataFiles and Products must stay the names of the mapped tables.
        /// </summary>
        public DbSet<Advertisement> Advertisements { get; set; }
        public DbSet<Badge> Badges { get; set; }
        public DbSet<Balance> Balances { get; set; }
        public DbSet<Bill> Bills { get; set; }
        public DbSet<Config> Configs { get; set; }
        public DbSet<DataFile> DataFiles { get; set; }
        public DbSet<Displayogram> Displayograms { get; set; }
        public DbSet<DisplayogramSelection> DisplayogramSelections { get; set; }
        public DbSet<Fingerprint> Fingerprints { get; set; }
        public DbSet<Language> Languages { get; set; }
        public DbSet<Message> Messages { get; set; }
        public DbSet<PlanogramSlot> PlanogramSlots { get; set; }
        public DbSet<Product> Products { get; set; }
        public DbSet<ProductImage> ProductImages { get; set; }
        public DbSet<Reload> Reloads { get; set; }
        public DbSet<Sale> Sales { get; set; }
        public DbSet<SaleItem> SaleItems { get; set; }
        public DbSet<Setting> Settings { get; set; }
        public DbSet<Transaction> Transactions { get; set; }

        /// <summary>
        /// Database.SetInitializer is static and applies to every EfDbContext, so each construction
        /// registers the same initializer again.
        /// </summary>
        public EfDbContext()
            : base("EfDbConnection")
        {
            Database.SetInitializer(new DbInitializer<EfDbContext>());
        }

        /// <summary>
        /// Registers no initializer itself; whichever one is registered for EfDbContext at that
        /// moment applies, or Entity Framework's default if none was set.
        /// </summary>
        public EfDbContext(string connectionString)
           : base(connectionString)
        {

        }

        /// <summary>
        /// The model is built once per context type and cached; changes here do not alter the
        /// existing SQLite schema, which the SQL scripts run by Migrate maintain.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder mb)
        {
            // The SQLite provider has no "json" store type: [Column] type names are not applied,
            // and the schema declares those columns json itself.
            mb.Conventions.Remove<ColumnAttributeConvention>();
            //Advertisements
            mb.Entity<Advertisement>().HasKey(x => x.Id).Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // Each Advertisement requires a DataFile matched through DataFileGuid; DataFile has no
            // collection back to advertisements, hence WithMany() with no argument.
            mb.Entity<Advertisement>().HasRequired(x => x.DataFile).WithMany().HasForeignKey(f => f.DataFileGuid);
            //Badges
            mb.Entity<Badge>().HasKey(x => x.Id).Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            //Balances
            mb.Entity<Balance>().HasKey(x => x.Id).Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            //Bills
            mb.Entity<Bill>().HasKey(x => x.Id).Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            //Config
            mb.Entity<Config>().HasKey(x => x.Id).Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            //DataFiles
            mb.Entity<DataFile>().HasKey(x => x.Id).Property(x => x.Id).IsRequired();
            //Displayograms
            mb.Entity<Displayogram>().HasKey(x => x.Id).Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // Deleting a Displayogram cascades to its selections.
            mb.Entity<Displayogram>().HasMany(x => x.Selections).WithRequired(x => x.Displayogram).HasForeignKey(x => x.DisplayogramId).WillCascadeOnDelete();
            //DisplayogramSelections
            mb.Entity<DisplayogramSelection>().HasKey(x => x.Id).Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            mb.Entity<DisplayogramSelection>().HasRequired(x => x.Displayogram).WithMany().HasForeignKey(f => f.DisplayogramId);
            //Fingerprints
            mb.Entity<Fingerprint>().HasKey(x => x.Id).Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            //Language
            mb.Entity<Language>().HasKey(x => new { x.Key, x.Code });
            //Message
            mb.Entity<Message>().HasKey(x => x.Id).Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            //PlanogramSlot
            mb.Entity<PlanogramSlot>().HasKey(x => x.Id).Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            //Product
            mb.Entity<Product>().HasKey(x => x.Id).Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            //Product Image
            mb.Entity<ProductImage>().HasKey(x => x.Id).Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // An image needs its data file.
            mb.Entity<ProductImage>().HasRequired(x => x.DataFile).WithMany().HasForeignKey(f => f.DataFileId);
            //Reload
            mb.Entity<Reload>().HasKey(x => x.Id).Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            //Sale
            mb.Entity<Sale>().HasKey(x => x.Id).Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // Deleting a Sale cascades to its SaleItems; each SaleItem requires its Sale through
            // SaleId.
            mb.Entity<Sale>().HasMany(x => x.SaleItems).WithRequired(x => x.Sale).HasForeignKey(x => x.SaleId).WillCascadeOnDelete(true);
            //SaleItems
            mb.Entity<SaleItem>().HasKey(x => x.Id).Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // Declares a non-unique index named IX_SaleItems_SaleId on SaleId in the model.
            mb.Entity<SaleItem>().Property(x => x.SaleId).HasColumnAnnotation("Index", new IndexAnnotation(new IndexAttribute("IX_SaleItems_SaleId")));
            //Settings
            mb.Entity<Setting>().HasKey(x => x.Name).Property(x => x.Name).IsRequired();
            //Transaction
            mb.Entity<Transaction>().HasKey(x => x.Id).Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }

        /// <summary>
        /// Removes every advertisement, product image, data file and product in one SQL batch,
        /// then vacuums to give the file space back. Failures are logged and swallowed, so a caller
        /// cannot tell whether the content was cleared.
        /// </summary>
        public void ClearContent()
        {
            /* For speed, this will delete everything at once,
             * then vacuum, rather than the unit-of-work individual deletion
             */
            try
            {
                // Advertisements and ProductImages are deleted before DataFiles because each
                // requires its data file.
                string sql = "DELETE FROM Advertisements; " +
                    "DELETE FROM ProductImages; " +
                    "DELETE FROM DataFiles; " +
                    "DELETE FROM Products; " +
                    "VACUUM;";
                // DoNotEnsureTransaction is needed because SQLite refuses VACUUM inside a
                // transaction; the deletes therefore share no transaction, and a failure part-way
                // leaves the earlier tables already emptied.
                Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, sql);
            }
            catch(Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }
        }
    }

    /// <summary>
    /// Reimplements IDatabaseInitializer explicitly, so Entity Framework, calling through the
    /// interface, runs this method instead of the CreateDatabaseIfNotExists logic: a missing
    /// database is not created, and an existing one is migrated.
    /// </summary>
    internal class DbInitializer<TContext> : CreateDatabaseIfNotExists<TContext>, IDatabaseInitializer<TContext> where TContext : DbContext
    {
        void IDatabaseInitializer<TContext>.InitializeDatabase(TContext context)
        {
            if (context.Database.Exists())
            {
                Migrate(context);
            }
        }

        private void Migrate(DbContext context)
        {
            // user_version is SQLite's integer header field, 0 on a new file; FirstOrDefault also
            // gives 0 if no row comes back.
            int version = context.Database.SqlQuery<int>("PRAGMA user_version").FirstOrDefault();
            if (version == 0)
            {
                // A version of 0 means no schema yet, so initial.sql builds it; the path resolves
                // against the current working directory.
                context.Database.ExecuteSqlCommand(File.ReadAllText("Database/Migrations/initial.sql"));
            }

            // Apply migration if found, for example "Database/Migrations/62.sql", in the order of
            // their number
            foreach (string file in Directory.GetFiles("Database/Migrations/", "*.sql").OrderBy(f => { int n; Int32.TryParse(Path.GetFileName(f).Split('.').First(), out n); return n; }))
            {
                // A file whose name before the first dot is not an integer, such as initial.sql,
                // fails this parse and is skipped; the sort above ranks it as 0, so it comes first
                // and does nothing.
                int num;
                if (Int32.TryParse(Path.GetFileName(file).Split('.').First(), out num))
                {
                    // A script is expected to raise user_version itself; if it doesn't, it runs
                    // again on every start.
                    if (num > version)
                    {
                        // Example: with user_version 61 and files 60.sql, 62.sql and 63.sql, 60 is
                        // skipped and 62 then 63 run in that order. version is read once before
                        // the loop, so a script that raises it does not stop later scripts in this
                        // pass.
                        string sql = File.ReadAllText(file);
                        // A failing script throws out of Migrate, so later scripts and the purge
                        // do not run.
                        context.Database.ExecuteSqlCommand(sql);
                    }
                }
            }

            // Cached files that have not been accessed for a month, and that no product image or
            // advertisement needs, are purged on every start, after migrations.
            context.Database.ExecuteSqlCommand("DELETE FROM DataFiles WHERE LastAccessed < datetime('now','-1 month') " +
                "AND Id NOT IN (SELECT DataFileId FROM ProductImages) AND Id NOT IN (SELECT DataFileGuid FROM Advertisements)");
        }
    }

#region EMAIL/Communications extension
    /// <summary>
    /// CreateNew only stores a Message row and leaves its ProcessedDate unset.
    /// </summary>
    public static class MessageExtension 
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns true only when a row was saved. EQUIPMENTALERT needs a subject, ignores
        /// recipient, and stores the sale JSON in the Sale column and dataFileGuid in Attachments;
        /// EMAIL and RECEIPTEMAIL need an address that EmailAddressAttribute accepts, RECEIPTSMS a
        /// number that PhoneAttribute accepts, and both need a subject. Any other message type
        /// passes the switch untouched and returns false without logging; an exception is logged
        /// and returns false.
        /// </summary>
        public static bool CreateNew(MessageTypes messageType, string recipient, string subject, string body = "", Sale sale = null, string dataFileGuid = "")
        {
            bool bRet = false;
            try
            {
                switch (messageType)
                {
                    case MessageTypes.EQUIPMENTALERT:
                        if (!String.IsNullOrEmpty(subject))
                        {
                            using (var db = new EfDbContext())
                            {
                                Message msg = new Message
                                {
                                    MessageType = (int)messageType,
                                    MessageTime = DateTime.Now,
                                    Subject = subject,
                                    Body = body
                                };
                                // The default empty dataFileGuid leaves Attachments null.
                                if (!String.IsNullOrEmpty(dataFileGuid))
                                {
                                    msg.Attachments = dataFileGuid;
                                }
                                if (sale != null)
                                {
                                    // ToSaleDTO sums sale.SaleItems; if that list is null the call
                                    // throws and CreateNew returns false through the catch.
                                    msg.Sale = sale.ToSaleDTO();
                                }
                                db.Messages.Add(msg);
                                db.SaveChanges();
                                bRet = true;
                            }
                        }
                        else
                        {
                            logger.Error(messageType.ToString() + " - CreateNew - Unable to create Email with missing subject");
                        }
                        break;

                    case MessageTypes.EMAIL:
                    case MessageTypes.RECEIPTEMAIL:
                        // EmailAddressAttribute.IsValid returns true for null, hence the explicit
                        // empty check first.
                        EmailAddressAttribute emailValidator = new EmailAddressAttribute();
                        if (!String.IsNullOrEmpty(recipient) && emailValidator.IsValid(recipient))
                        {
                            if (!String.IsNullOrEmpty(subject))
                            {
                                using (var db = new EfDbContext())
                                {
                                    // With a sale, Body holds its JSON and the body argument is
                                    // dropped; the Sale column stays null here, unlike for
                                    // equipment alerts.
                                    Message msg = new Message
                                    {
                                        MessageType = (int)messageType,
                                        MessageTime = DateTime.Now,
                                        Recipient = recipient,
                                        Subject = subject,
                                        Body = sale == null ? body : sale.ToSaleDTO()
                                    };
                                    db.Messages.Add(msg);
                                    db.SaveChanges();
                                    bRet = true;
                                }
                            }
                            else
                            {
                                logger.Error(messageType.ToString() + " - CreateNew - Unable to create Email with missing subject");
                            }
                        }
                        else
                        {
                            logger.Error(messageType.ToString() + " - CreateNew - Unable to create Email with missing/invalid receipent");
                        }
                        break;

                    case MessageTypes.RECEIPTSMS:
                        // PhoneAttribute likewise treats null as valid, so the empty check guards
                        // it.
                        PhoneAttribute phoneValidator = new PhoneAttribute();
                        if (!String.IsNullOrEmpty(recipient) && phoneValidator.IsValid(recipient))
                        {
                            if (!String.IsNullOrEmpty(subject))
                            {
                                using (var db = new EfDbContext())
                                {
                                    Message msg = new Message
                                    {
                                        MessageType = (int)messageType,
                                        MessageTime = DateTime.Now,
                                        Recipient = recipient,
                                        Subject = subject,
                                        Body = sale == null ? body : sale.ToSaleDTO()
                                    };
                                    db.Messages.Add(msg);
                                    db.SaveChanges();
                                    bRet = true;
                                }
                            }
                            else
                            {
                                logger.Error(messageType.ToString() + " - CreateNew - Unable to create SMS with missing subject");
                            }
                        }
                        else
                        {
                            logger.Error(messageType.ToString() + " - CreateNew - Unable to create SMS with missing/invalid receipent");
                        }
                        break;
                }
                return bRet;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Email - CreateNew - An unhandled exception has occurred");
                return false;
            }
        }

        /// <summary>
        /// Serialises a sale for a message. The JSON field names differ from the property names;
        /// TotalItemQty is the total quantity of the sale's items. Throws if sale is null.
        /// </summary>
        public static string ToSaleDTO(this Sale sale)
        {
            // The DateTimeOffset takes its offset from TransactionDate's Kind, so the JSON carries
            // the local offset unless that value is marked UTC.
            return JsonConvert.SerializeObject(new
            {
                TransDate = new DateTimeOffset(sale.TransactionDate),
                TransID = sale.TransactionId,
                TotalItemQty = sale.SaleItems.Sum(i => i.Quantity),
                PlannedRemoteService = sale.PaymentTypeId,
                TotalDue = sale.GrandTotal,
                LineItems = sale.SaleItems,
            });
        }
    }
#endregion

}
