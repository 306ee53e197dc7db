-- Lookups and links of the contact availability and smartphone procedures.

CREATE TABLE "NotAvailabityReasons" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" NVARCHAR NOT NULL,
    "Order_ID" INT NOT NULL
);

CREATE TABLE "NotAvailabityTimeIntervals" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" NVARCHAR NOT NULL,
    "Order_ID" INT NOT NULL
);

-- What a contact set from the mobile app: availability, reason and time interval.
CREATE TABLE "ContactAvailabilityFromMobile" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "ContactID" INT,
    "ReasonID" INT,
    "TimeIntervalID" INT,
    "IsAvailabity" BIT,
    "CreateDate" DATETIME NOT NULL
);

-- The smartphone app users of a distribution and the contact each one is.
CREATE TABLE "SmartPhoneUsers" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "DistributionID" INT NOT NULL,
    "UserID" INT NOT NULL,
    "ContactID" INT,
    "ListDetails" NVARCHAR
);
