SELECT c.ID, c.DepartmentID, d.Name AS DepartmentName, c.FirsName, c.LastName, c.Phone, c.Cellular, c.Fax, c.Job, c.Email, c.TemporaryAvailability
FROM Contacts c JOIN Departments d ON d.ID = c.DepartmentID
WHERE d.CustomerID = @CustomerID AND c.IsActive = 1
ORDER BY c.ID;
