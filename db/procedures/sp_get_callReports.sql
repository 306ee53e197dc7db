SELECT ID, CustomerID, DepartmentID, StartDate, TotalTime, COALESCE(UserName, '') AS UserName, COALESCE(CallString, '') AS CallString,
       COALESCE(HtmlString, '') AS HtmlString, COALESCE(SmsString, '') AS SmsString, IsNoBilling
FROM CallsReports
WHERE CustomerID = @CustomerID AND StartDate BETWEEN @FromDateTime AND @ToDateTime AND ID > @lastID
ORDER BY ID;
