SELECT ID, CustomerID, FormID, QuestionID FROM CustomerDetections WHERE CustomerID = @CustomerID AND FormID = @FormID;
