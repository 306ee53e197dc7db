-- Clock-in: opens an attendance entry for the user.
INSERT INTO UsersHoursReportings (UserID, StartDate) VALUES (@UserID, datetime('now', 'localtime'));
SELECT last_insert_rowid();
