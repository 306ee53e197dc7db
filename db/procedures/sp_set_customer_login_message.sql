UPDATE Customers SET IsMessageDeshVisible = 0 WHERE ID = @CustomerID;
