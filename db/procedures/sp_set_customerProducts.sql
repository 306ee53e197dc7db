-- Sets the customer's product from the dashboard: updates the customer's row of that product,
-- or adds one.
UPDATE CustomerProducts SET DataValue = ROUND(@DataValue, 2), ProductDataType = @ProductDataType, StartDate = @StartDate
WHERE CustomerID = @CustomerID AND ProductID = @ProductID;
INSERT INTO CustomerProducts (CustomerID, ProductID, DataValue, ProductDataType, StartDate, IsActive)
SELECT @CustomerID, @ProductID, ROUND(@DataValue, 2), @ProductDataType, @StartDate, 1
WHERE NOT EXISTS (SELECT 1 FROM CustomerProducts WHERE CustomerID = @CustomerID AND ProductID = @ProductID);
