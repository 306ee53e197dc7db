-- Log of the attendance reports accepted by the time clock ([dbo].[sp_set_logs_hours_reporting]).

CREATE TABLE "LogsHoursReporting" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "UserID" INT,
    "UserName" NVARCHAR,
    "IsOut" BIT,
    "MeckanoTaskID" INT,
    "WorkerTag" INT,
    "MeckanoUserID" INT,
    "CreateDate" DATETIME NOT NULL
);
