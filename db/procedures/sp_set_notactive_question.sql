UPDATE Questions SET IsActive = 0 WHERE ID = @QuestionID;
