-- Clock-out: closes the user's open attendance entry.
UPDATE UsersHoursReportings SET EndDate = datetime('now', 'localtime') WHERE UserID = @UserID AND EndDate IS NULL;
