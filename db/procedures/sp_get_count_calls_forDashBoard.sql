SELECT strftime('%d/%m/%Y', c.StartDate) AS StartDateStr, COUNT(*) AS countC, date(c.StartDate) AS StartDate
FROM Calls c JOIN Departments d ON d.ID = c.DepartmentID
WHERE d.CustomerID = @CustomerID AND c.StartDate >= @StartDate AND c.StartDate < @EndDate
GROUP BY date(c.StartDate)
ORDER BY date(c.StartDate);
