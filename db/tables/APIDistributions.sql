-- A customer's API-distribution address per form: BasicURL + URLParameters (SP_GetAPIDistribution).
CREATE TABLE "APIDistributions" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CustomerID" INT,
    "FormID" INT,
    "BasicURL" NVARCHAR,
    "URLParameters" NVARCHAR,
    "IsActive" BIT
);
