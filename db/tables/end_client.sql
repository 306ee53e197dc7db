-- The SMS sent to the end caller: per customer and form, the template with <$placeholder$> parts
-- (EndClient.SP_GetEndClientSmsPtrofile and the procedures that change it).
CREATE TABLE "EndClientSmsProfiles" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CustomerID" INT NOT NULL,
    "FormID" INT NOT NULL,
    "Message" NVARCHAR,
    "SendAllMessages" BIT NOT NULL DEFAULT 1,
    "SmsEndClientName" NVARCHAR
);
