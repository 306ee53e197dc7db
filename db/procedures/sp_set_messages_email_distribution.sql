UPDATE MessagesEmailDistribution SET IsActive = 0;
INSERT INTO MessagesEmailDistribution (message_title, message_text, IsActive, CreateDate)
VALUES (@message_title, @message_text, @IsActive, datetime('now', 'localtime'));
