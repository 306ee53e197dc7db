SELECT c.ID, d.CustomerID, c.StartDate
FROM Calls c
JOIN Departments d ON d.ID = c.DepartmentID
WHERE c.IsClose IS NOT 1
