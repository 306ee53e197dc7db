SELECT ID AS DepartmentID FROM Departments
WHERE CustomerID = @CustomerID AND IsActive = 1
ORDER BY OrderID, ID LIMIT 1;
