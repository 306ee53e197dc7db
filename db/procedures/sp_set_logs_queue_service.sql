INSERT INTO LogsQueueService (LogID, LogType, Source, Message, ExceptionMessage, Extra, CreateDate)
VALUES (@LogID, @LogType, @Source, @Message, @ExceptionMessage, @Extra, datetime('now', 'localtime'));
