UPDATE QuestionAnswers SET IsActive = 0 WHERE ID = @QuestionAnswerID;
