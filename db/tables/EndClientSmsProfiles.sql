-- The SMS sent to the end client, per customer and form (EndClient.SP_GetEndClientSmsPtrofile).
CREATE TABLE "EndClientSmsProfiles" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CustomerID" INT,
    "FormID" INT,
    "Message" NVARCHAR,
    "SendAllMessages" BIT,
    "SmsEndClientName" NVARCHAR
);
