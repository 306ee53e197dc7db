INSERT INTO LogsHoursReporting (UserID, UserName, IsOut, MeckanoTaskID, WorkerTag, MeckanoUserID, CreateDate)
VALUES (@UserID, @UserName, @IsOut, @MeckanoTaskID, @WorkerTag, @MeckanoUserID, datetime('now', 'localtime'));
