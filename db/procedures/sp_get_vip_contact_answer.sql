SELECT v.ID, v.CustomerID, v.IdentificationValue, v.DepartmentID, v.Answer
FROM VipContacts v JOIN Customers c ON c.ID = v.CustomerID
WHERE v.IsActive = 1 AND c.IsActive = 1;
