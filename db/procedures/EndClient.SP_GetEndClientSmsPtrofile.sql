SELECT CustomerID, FormID, Message, SendAllMessages, SmsEndClientName FROM EndClientSmsProfiles WHERE CustomerID = @CustomerID;
