UPDATE Customers SET IsActive = 1, StartService = @StartService, SubscriberNum = @SubscriberNum, EndService = NULL
WHERE ID = @CustomerID;
