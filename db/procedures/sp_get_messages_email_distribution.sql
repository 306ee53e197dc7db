SELECT message_title, message_text FROM MessagesEmailDistribution WHERE IsActive = 1 ORDER BY ID DESC LIMIT 1;
