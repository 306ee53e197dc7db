-- The news title and text appended to distribution e-mails (sp_get/sp_set_messages_email_distribution).
CREATE TABLE "MessagesEmailDistribution" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "message_title" NVARCHAR,
    "message_text" NVARCHAR,
    "IsActive" BIT NOT NULL DEFAULT 0,
    "CreateDate" DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- A customer's API-distribution URL per form: base URL and parameter template (SP_GetAPIDistribution).
CREATE TABLE "APIDistributions" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CustomerID" INT NOT NULL,
    "FormID" INT NOT NULL,
    "BasicURL" NVARCHAR,
    "URLParameters" NVARCHAR,
    "IsActive" BIT NOT NULL DEFAULT 1
);

-- Each call description's Excel data, "FormID^@^CallScriptID^@^json", split into its parts.
CREATE VIEW "CallExelStrings" AS
SELECT CallID, CustomerID, FormID, Sheets.Name AS FormName,
       CAST(substr(rest, 1, instr(rest, '^@^') - 1) AS INTEGER) AS CallScriptID, substr(rest, instr(rest, '^@^') + 3) AS ExelString
FROM (SELECT CallID, CustomerID, CAST(substr(ExelString, 1, instr(ExelString, '^@^') - 1) AS INTEGER) AS FormID,
             substr(ExelString, instr(ExelString, '^@^') + 3) AS rest
      FROM CallDescriptions WHERE ExelString LIKE '%^@^%^@^%')
LEFT JOIN Sheets ON Sheets.ID = FormID;
