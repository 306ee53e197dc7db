-- TotalTime is in hours.
SELECT r.ID, r.CustomerID, r.DepartmentID, r.StartDate, r.TotalTime, COALESCE(r.UserName, '') AS UserName, COALESCE(r.CallString, '') AS CallString,
       COALESCE(r.HtmlString, '') AS HtmlString, COALESCE(r.SmsString, '') AS SmsString, r.IsNoBilling
FROM CallsReports r JOIN Calls c ON c.ID = r.ID
WHERE (@CustomerID IS NULL OR r.CustomerID = @CustomerID) AND r.StartDate BETWEEN @FromDateTime AND @ToDateTime
  AND (@IsClose IS NULL OR COALESCE(c.IsClose, 0) = @IsClose) AND r.TotalTime * 60 > @LimitMinutes
ORDER BY r.ID;
