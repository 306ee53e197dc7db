-- Phone numbers found in a call's free-text answers (sp_set_callClientNumber).
CREATE TABLE "CallClientNumbers" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CallID" INT,
    "StepNumber" DATETIME,
    "ClientNumber" NVARCHAR
);
