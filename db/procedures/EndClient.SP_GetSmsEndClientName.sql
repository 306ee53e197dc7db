SELECT SmsEndClientName FROM EndClientSmsProfiles WHERE CustomerID = @CustomerID ORDER BY ID LIMIT 1;
