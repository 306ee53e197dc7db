DELETE FROM EndClientSmsProfiles WHERE CustomerID = @CustomerID;
