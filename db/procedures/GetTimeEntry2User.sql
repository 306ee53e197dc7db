-- When the user's open attendance entry started; no row when there is none.
SELECT StartDate FROM UsersHoursReportings WHERE UserID = @UserID AND EndDate IS NULL ORDER BY ID DESC LIMIT 1;
