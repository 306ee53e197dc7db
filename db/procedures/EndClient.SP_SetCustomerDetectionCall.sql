INSERT INTO CustomerDetectionCalls (CustomerID, DepartmentID, CallID, Phone, FormID, FormName, CallScriptID, QuestionID, QuestionText, AnswerID, AnswerText, FreeAnswerDetails)
VALUES (@CustomerID, @DepartmentID, @CallID, @Phone, @FormID, @FormName, @CallScriptID, @QuestionID, @QuestionText, @AnswerID, @AnswerText, @FreeAnswerDetails);
