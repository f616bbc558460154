-- Base schema, applied by DbInitializer when PRAGMA user_version is 0.
-- One table per DbSet of EfDbContext, named and keyed as OnModelCreating maps them.

CREATE TABLE DataFiles (
    Id nvarchar NOT NULL PRIMARY KEY,
    Data blob,
    LastAccessed datetime NOT NULL,
    Created datetime NOT NULL
);

CREATE TABLE Advertisements (
    Id int NOT NULL PRIMARY KEY,
    FileName nvarchar,
    DataFileGuid nvarchar NOT NULL REFERENCES DataFiles (Id),
    Format nvarchar,
    StartDate datetime NOT NULL,
    StartTime datetime NOT NULL,
    EndDate datetime NOT NULL,
    EndTime datetime NOT NULL,
    Sun int NOT NULL,
    Mon int NOT NULL,
    Tue int NOT NULL,
    Wed int NOT NULL,
    Thu int NOT NULL,
    Fri int NOT NULL,
    Sat int NOT NULL,
    Duration int NOT NULL,
    CleanupFlag nvarchar,
    UpdateWait int NOT NULL,
    Attributes json
);

CREATE TABLE Badges (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    BadgeNum nvarchar,
    VendLimit int NOT NULL
);

CREATE TABLE Balances (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Amount decimal NOT NULL,
    Hash nvarchar,
    AccountId nvarchar,
    Attributes nvarchar,
    LastUpdated datetime NOT NULL,
    Created datetime NOT NULL
);

CREATE TABLE Bills (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AcceptedDate datetime NOT NULL,
    TransactionId nvarchar,
    Denomination decimal NOT NULL,
    CollectionDate datetime,
    ProcessedDate datetime
);

CREATE TABLE Configs (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Shared bit NOT NULL,
    ConfigXml nvarchar,
    CreditConfigXml nvarchar,
    LastUpdated datetime NOT NULL
);

CREATE TABLE Displayograms (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Days nvarchar,
    [Default] bit NOT NULL,
    StartTime datetime NOT NULL,
    EndTime datetime NOT NULL
);

CREATE TABLE DisplayogramSelections (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    DisplayogramId int NOT NULL REFERENCES Displayograms (Id) ON DELETE CASCADE,
    AlternateName nvarchar,
    ProductCode nvarchar,
    [Row] int NOT NULL,
    Position int NOT NULL
);

CREATE TABLE Fingerprints (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Imported bit NOT NULL,
    Finger blob
);

CREATE TABLE Languages (
    [Key] nvarchar NOT NULL,
    Value nvarchar,
    Description nvarchar,
    Override bit NOT NULL,
    Code nvarchar NOT NULL,
    PRIMARY KEY ([Key], Code)
);

CREATE TABLE Messages (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    MessageTime datetime NOT NULL,
    MessageType int NOT NULL,
    Recipient nvarchar,
    Subject nvarchar,
    Body nvarchar,
    Attachments nvarchar,
    Sale json,
    ProcessedDate datetime
);

CREATE TABLE PlanogramSlots (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    SlotNum int NOT NULL,
    ProductCode nvarchar,
    ProductName nvarchar,
    ShortName nvarchar,
    Media nvarchar,
    Par int NOT NULL,
    Price decimal NOT NULL,
    OriginalPrice decimal NOT NULL,
    Bundle decimal NOT NULL,
    BundlePrice decimal NOT NULL,
    PriceStart datetime NOT NULL,
    PriceEnd datetime NOT NULL,
    FillDate datetime NOT NULL,
    LastUpdate datetime NOT NULL
);

CREATE TABLE Products (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Code nvarchar,
    Name nvarchar,
    ShortName nvarchar,
    GlyphIconName nvarchar,
    FriendlyUrl nvarchar,
    OriginalPrice decimal,
    Price decimal NOT NULL,
    Bundle decimal,
    BundlePrice decimal,
    Text int NOT NULL,
    TaxExempt bit NOT NULL,
    TaxClass nvarchar,
    Redeemable bit NOT NULL,
    StartDate datetime,
    EndDate datetime,
    LastUpdate datetime NOT NULL
);

CREATE TABLE ProductImages (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    FileName nvarchar,
    DataFileId nvarchar NOT NULL REFERENCES DataFiles (Id),
    LastUpdate datetime NOT NULL
);

CREATE TABLE Reloads (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Up bit NOT NULL,
    Number nvarchar,
    Amount decimal NOT NULL,
    Start datetime NOT NULL,
    [End] datetime NOT NULL,
    Level int NOT NULL,
    CreditLevel int NOT NULL,
    Capacity decimal NOT NULL,
    CreditBalance decimal NOT NULL,
    CoinLevel int NOT NULL,
    CoinBalance decimal NOT NULL,
    OutOfChange int NOT NULL,
    Description nvarchar
);

CREATE TABLE Sales (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    TransactionDate datetime NOT NULL,
    TransactionId nvarchar,
    SubTotal decimal NOT NULL,
    Tax decimal NOT NULL,
    GrandTotal decimal NOT NULL,
    TieredPricing bit NOT NULL,
    EmployeePlatform bit NOT NULL,
    PaymentTypeId int NOT NULL,
    ProcessedDate datetime
);

CREATE TABLE SaleItems (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    SaleId int NOT NULL REFERENCES Sales (Id) ON DELETE CASCADE,
    ProductCode nvarchar,
    ProductName nvarchar,
    ScannedBarcode nvarchar,
    Price decimal NOT NULL,
    TaxExempt bit NOT NULL,
    Quantity int NOT NULL,
    RetailPrice decimal NOT NULL,
    ExtendedPrice decimal NOT NULL,
    Tax decimal NOT NULL,
    ExtendedTax decimal NOT NULL,
    Total decimal NOT NULL,
    Favourite bit NOT NULL
);

CREATE INDEX IX_SaleItems_SaleId ON SaleItems (SaleId);

CREATE TABLE Settings (
    Name nvarchar NOT NULL PRIMARY KEY,
    Value nvarchar,
    Description nvarchar
);

CREATE TABLE Transactions (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    ExternalSaleId int NOT NULL,
    UserId nvarchar,
    ButtonPressed nvarchar,
    Amounts json,
    Credentials json,
    OpenReferences json,
    TransactionResult nvarchar,
    DispenserLocation nvarchar,
    ResultMessage nvarchar,
    Signature nvarchar,
    Brand nvarchar,
    MachineId nvarchar,
    StartTime datetime NOT NULL,
    EndTime datetime NOT NULL
);

PRAGMA user_version = 1;
