INSERT INTO APIDistributionLogs (CallID, CustomerID, FormID, Url, Status, ResultCode, StatusDesc, CreateDate)
VALUES (@CallID, @CustomerID, @FormID, @Url, @Status, @ResultCode, @StatusDesc, datetime('now', 'localtime'));
