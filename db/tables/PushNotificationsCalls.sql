-- Calls whose summary the smartphone app is notified of (sp_set_PushNotificationsCalls).
CREATE TABLE "PushNotificationsCalls" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "FormID" INT,
    "CallID" INT,
    "CreateDate" DATETIME NOT NULL
);
