-- Rebuilds the customer's rows of the per-level warning tables from its active Warnings, by
-- RelationType: 1 customer, 2 department, 3 category, 4 form, 5 question, 6 answer.
DELETE FROM WarningsByCustomers WHERE CustomerID = @CustomerID;
DELETE FROM WarningsByDepartments WHERE CustomerID = @CustomerID;
DELETE FROM WarningsByCategories WHERE CustomerID = @CustomerID;
DELETE FROM WarningsByForms WHERE CustomerID = @CustomerID;
DELETE FROM WarningsByQuestions WHERE CustomerID = @CustomerID;
DELETE FROM WarningsByAnswers WHERE CustomerID = @CustomerID;
INSERT INTO WarningsByCustomers (ID, CustomerID, RelationId, RelationType, Message, EndDate, IsActive)
SELECT ID, CustomerID, RelationId, RelationType, Message, EndDate, IsActive FROM Warnings
WHERE CustomerID = @CustomerID AND IsActive = 1 AND RelationType = 1;
INSERT INTO WarningsByDepartments (ID, CustomerID, DepartmentID, RelationId, RelationType, Message, EndDate, IsActive)
SELECT ID, CustomerID, RelationId, RelationId, RelationType, Message, EndDate, IsActive FROM Warnings
WHERE CustomerID = @CustomerID AND IsActive = 1 AND RelationType = 2;
INSERT INTO WarningsByCategories (ID, CustomerID, CategoryID, RelationId, RelationType, Message, EndDate, IsActive)
SELECT ID, CustomerID, RelationId, RelationId, RelationType, Message, EndDate, IsActive FROM Warnings
WHERE CustomerID = @CustomerID AND IsActive = 1 AND RelationType = 3;
INSERT INTO WarningsByForms (ID, CustomerID, SheetID, RelationId, RelationType, Message, EndDate, IsActive)
SELECT ID, CustomerID, RelationId, RelationId, RelationType, Message, EndDate, IsActive FROM Warnings
WHERE CustomerID = @CustomerID AND IsActive = 1 AND RelationType = 4;
INSERT INTO WarningsByQuestions (ID, CustomerID, QuestionID, RelationId, RelationType, Message, EndDate, IsActive)
SELECT ID, CustomerID, RelationId, RelationId, RelationType, Message, EndDate, IsActive FROM Warnings
WHERE CustomerID = @CustomerID AND IsActive = 1 AND RelationType = 5;
INSERT INTO WarningsByAnswers (ID, CustomerID, QuestionAnswerID, RelationId, RelationType, Message, EndDate, IsActive)
SELECT ID, CustomerID, RelationId, RelationId, RelationType, Message, EndDate, IsActive FROM Warnings
WHERE CustomerID = @CustomerID AND IsActive = 1 AND RelationType = 6;
