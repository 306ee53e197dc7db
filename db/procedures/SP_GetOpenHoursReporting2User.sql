-- The ID of the user's open attendance entry; no row when there is none.
SELECT ID FROM UsersHoursReportings WHERE UserID = @UserID AND EndDate IS NULL ORDER BY ID DESC LIMIT 1;
