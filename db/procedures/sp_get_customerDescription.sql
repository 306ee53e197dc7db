SELECT c.ID AS CustomerID, c.Description,
       EXISTS (SELECT 1 FROM VipContacts v WHERE v.CustomerID = c.ID AND v.IsActive = 1) AS IsVIP
FROM Customers c WHERE c.IsActive = 1;
