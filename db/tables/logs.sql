-- Log tables written by the log procedures that HelperCommon.SqlProviders runs.

CREATE TABLE "Logs" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "mess_desc" NVARCHAR,
    "CreateDate" DATETIME NOT NULL
);

CREATE TABLE "LogsQueueService" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "LogID" NVARCHAR,
    "LogType" NVARCHAR,
    "Source" NVARCHAR,
    "Message" NVARCHAR,
    "ExceptionMessage" NVARCHAR,
    "Extra" NVARCHAR,
    "CreateDate" DATETIME NOT NULL
);

CREATE TABLE "APIDistributionLogs" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CallID" INT,
    "CustomerID" INT,
    "FormID" INT,
    "Url" NVARCHAR,
    "Status" INT,
    "ResultCode" INT,
    "StatusDesc" NVARCHAR,
    "CreateDate" DATETIME NOT NULL
);

CREATE TABLE "EndClientSmsMessages" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "MessageID" INT,
    "CallID" INT,
    "CustomerID" INT,
    "FormID" INT,
    "Phone" NVARCHAR,
    "Message" NVARCHAR,
    "Status" INT,
    "ResultCode" INT,
    "ErrorMessage" NVARCHAR,
    "CreateDate" DATETIME NOT NULL
);
