SELECT f.Name, COUNT(DISTINCT s.CallID) AS countF, s.FormID
FROM CallSteps s JOIN Calls c ON c.ID = s.CallID JOIN Departments d ON d.ID = c.DepartmentID JOIN Sheets f ON f.ID = s.FormID
WHERE d.CustomerID = @CustomerID AND c.StartDate >= @StartDate AND c.StartDate < @EndDate
GROUP BY s.FormID, f.Name
ORDER BY countF DESC, f.Name;
