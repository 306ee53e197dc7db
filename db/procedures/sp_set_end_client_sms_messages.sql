INSERT INTO EndClientSmsMessages (MessageID, CallID, CustomerID, FormID, Phone, Message, Status, ResultCode, ErrorMessage, CreateDate)
VALUES (@MessageID, @CallID, @CustomerID, @FormID, @Phone, @Message, @Status, @ResultCode, @ErrorMessage, datetime('now', 'localtime'));
