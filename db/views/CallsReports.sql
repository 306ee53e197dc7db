SELECT c.ID, d.CustomerID, c.DepartmentID, c.StartDate, c.TotalTime, c.CallTime, c.IsNoBilling, u.Username AS UserName,
       cd.CallString, cd.HtmlString, cd.SmsString
FROM Calls c
JOIN Departments d ON d.ID = c.DepartmentID
LEFT JOIN Users u ON u.ID = c.UserID
LEFT JOIN CallDescriptions cd ON cd.CallID = c.ID
