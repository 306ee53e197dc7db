INSERT INTO Logs (mess_desc, CreateDate)
VALUES (@mess_desc, datetime('now', 'localtime'));
