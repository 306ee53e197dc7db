SELECT c.ID AS ContactID, c.FirsName, c.LastName, c.DepartmentID, c.Phone, c.Cellular, c.Fax, c.IsActive, c.Job, c.Email, c.TemporaryAvailability
FROM Contacts c JOIN Departments d ON d.ID = c.DepartmentID
WHERE d.CustomerID = @CustomerID AND (@IsActiveNow = 0 OR c.IsActive = 1)
ORDER BY c.ID;
