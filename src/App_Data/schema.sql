-- The seven tables as the model classes and ApplicationDbContext map them. SQLite stands in for
-- SQL Server; the start command makes App_Data/vech.db from this file when it is missing.

CREATE TABLE IF NOT EXISTS Customers (
    CustomerId INTEGER PRIMARY KEY AUTOINCREMENT,
    CustomerName TEXT,
    MobileNumber TEXT,
    Address TEXT,
    NextServiceDate DATETIME,
    InsertedDate DATETIME,
    UpdatedDate DATETIME,
    RowStatus INTEGER NOT NULL
);

CREATE TABLE IF NOT EXISTS Items (
    ItemId INTEGER PRIMARY KEY AUTOINCREMENT,
    ItemName TEXT,
    DefaultRate DECIMAL(18, 2) NOT NULL,
    InsertedDate DATETIME,
    UpdatedDate DATETIME,
    RowStatus INTEGER NOT NULL
);

CREATE TABLE IF NOT EXISTS JobCards (
    JobCardId INTEGER PRIMARY KEY AUTOINCREMENT,
    JobCardNo TEXT,
    JobDateTime DATETIME NOT NULL,
    DeliveryTime DATETIME,
    Notes TEXT,
    CustomerName TEXT,
    MobileNumber TEXT,
    Address TEXT,
    ModelName TEXT,
    Color TEXT,
    RegNo TEXT,
    FrameNo TEXT,
    EngineNo TEXT,
    KmsCovered INTEGER,
    ServiceTypeId INTEGER,
    ServiceTypeName TEXT,
    TotalAmount DECIMAL(18, 2) NOT NULL,
    PaidAmount DECIMAL(18, 2) NOT NULL,
    BalanceAmount DECIMAL(18, 2) NOT NULL,
    PaymentMode TEXT,
    PaymentDate DATETIME,
    TransactionNo TEXT,
    CreatedBy TEXT,
    CreatedByRole TEXT,
    ModifiedBy TEXT,
    ModifiedByRole TEXT,
    InsertedDate DATETIME,
    UpdatedDate DATETIME,
    RowStatus INTEGER NOT NULL
);

CREATE TABLE IF NOT EXISTS JobCardLineItems (
    JobCardLineItemId INTEGER PRIMARY KEY AUTOINCREMENT,
    JobCardId INTEGER NOT NULL REFERENCES JobCards (JobCardId),
    Description TEXT,
    Quantity DECIMAL(18, 2) NOT NULL,
    Rate DECIMAL(18, 2) NOT NULL,
    Amount DECIMAL(18, 2) NOT NULL,
    InsertedDate DATETIME,
    UpdatedDate DATETIME,
    RowStatus INTEGER NOT NULL
);

CREATE TABLE IF NOT EXISTS ServiceTypes (
    ServiceId INTEGER PRIMARY KEY AUTOINCREMENT,
    ServiceType TEXT,
    InsertedDate DATETIME,
    UpdatedDate DATETIME,
    RowStatus INTEGER NOT NULL
);

CREATE TABLE IF NOT EXISTS ShopDetails (
    ShopId INTEGER PRIMARY KEY AUTOINCREMENT,
    ShopName TEXT,
    MobileNumber TEXT,
    Address TEXT,
    GSTNo TEXT,
    UPIId TEXT,
    LoginId TEXT,
    Password TEXT,
    InsertedDate DATETIME,
    UpdatedDate DATETIME,
    RowStatus INTEGER NOT NULL
);

CREATE TABLE IF NOT EXISTS followUpDetails (
    FollowUpDetailId INTEGER PRIMARY KEY AUTOINCREMENT,
    CustomerId INTEGER NOT NULL,
    JobCardId INTEGER,
    CustomerName TEXT,
    MobileNumber TEXT,
    VehicleNumber TEXT,
    VehicleName TEXT,
    VehicleModel TEXT,
    FollowUpComments TEXT,
    NextServiceDate DATETIME,
    CreatedDate DATETIME NOT NULL,
    UpdatedDate DATETIME,
    IsActive BIT NOT NULL
);
