SELECT SubscriberNum FROM Customers WHERE ID = @ID;
