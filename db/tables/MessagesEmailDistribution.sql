-- The notice shown in distribution e-mails (sp_get_messages_email_distribution).
CREATE TABLE "MessagesEmailDistribution" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "message_title" NVARCHAR,
    "message_text" NVARCHAR,
    "IsActive" BIT
);
