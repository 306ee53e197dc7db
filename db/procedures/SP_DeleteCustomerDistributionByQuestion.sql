DELETE FROM CustomerDistributionAnswers WHERE CustomerDistributionByQuestionID IN
    (SELECT ID FROM CustomerDistributionByQuestions WHERE CustomerID = @CustomerID);
DELETE FROM CustomerDistributionByQuestions WHERE CustomerID = @CustomerID;
