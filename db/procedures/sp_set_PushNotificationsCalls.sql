INSERT INTO PushNotificationsCalls (FormID, CallID, CreateDate) VALUES (@FormID, @CallID, datetime('now', 'localtime'));
