-- The customer, the department, the category of the default form and that category's active forms,
-- the active questions of the call script of the default form (one row "-1" when that form has no
-- active script) and their answers; each row with its current warning. The default form is the first
-- form with an active script in the order below, or the first form when none has one.
SELECT c.*, w.ID AS WarningsID, w.EndDate AS WarningsEndDate, w.Message AS WarningsMessage, w.RelationId AS WarningsRelationId, w.RelationType AS WarningsRelationType, w.StartDate AS WarningsStartDate
FROM Customers c
LEFT JOIN WarningsByCustomers w ON w.ID = (SELECT MAX(ID) FROM WarningsByCustomers WHERE RelationId = c.ID AND IsActive = 1 AND (EndDate IS NULL OR EndDate > datetime('now', 'localtime')))
WHERE c.ID = @CustomerID;

SELECT d.*, w.ID AS WarningsID, w.EndDate AS WarningsEndDate, w.Message AS WarningsMessage, w.RelationId AS WarningsRelationId, w.RelationType AS WarningsRelationType, w.StartDate AS WarningsStartDate
FROM Departments d
LEFT JOIN WarningsByDepartments w ON w.ID = (SELECT MAX(ID) FROM WarningsByDepartments WHERE CustomerID = @CustomerID AND RelationId = d.ID AND IsActive = 1 AND (EndDate IS NULL OR EndDate > datetime('now', 'localtime')))
WHERE d.ID = @DepartmentID AND d.CustomerID = @CustomerID AND d.IsActive = 1;

SELECT ct.*, w.ID AS WarningsID, w.EndDate AS WarningsEndDate, w.Message AS WarningsMessage, w.RelationId AS WarningsRelationId, w.RelationType AS WarningsRelationType, w.StartDate AS WarningsStartDate
FROM Categories ct
LEFT JOIN WarningsByCategories w ON w.ID = (SELECT MAX(ID) FROM WarningsByCategories WHERE CustomerID = @CustomerID AND RelationId = ct.ID AND IsActive = 1 AND (EndDate IS NULL OR EndDate > datetime('now', 'localtime')))
WHERE ct.ID = (SELECT ct.ID FROM Sheets f JOIN Categories ct ON ct.ID = f.CategoryID
    WHERE ct.DepartmentID = @DepartmentID AND ct.IsActive = 1 AND f.IsActive = 1
    ORDER BY NOT EXISTS (SELECT 1 FROM CallScripts WHERE FormID = f.ID AND IsActive = 1), ct.IsDefault DESC, ct.OrderID, ct.ID, f.IsDefault DESC, f.OrderID, f.ID LIMIT 1);

SELECT f.*, w.ID AS WarningsID, w.EndDate AS WarningsEndDate, w.Message AS WarningsMessage, w.RelationId AS WarningsRelationId, w.RelationType AS WarningsRelationType, w.StartDate AS WarningsStartDate
FROM Sheets f
LEFT JOIN WarningsByForms w ON w.ID = (SELECT MAX(ID) FROM WarningsByForms WHERE CustomerID = @CustomerID AND RelationId = f.ID AND IsActive = 1 AND (EndDate IS NULL OR EndDate > datetime('now', 'localtime')))
WHERE f.CategoryID = (SELECT ct.ID FROM Sheets f JOIN Categories ct ON ct.ID = f.CategoryID
    WHERE ct.DepartmentID = @DepartmentID AND ct.IsActive = 1 AND f.IsActive = 1
    ORDER BY NOT EXISTS (SELECT 1 FROM CallScripts WHERE FormID = f.ID AND IsActive = 1), ct.IsDefault DESC, ct.OrderID, ct.ID, f.IsDefault DESC, f.OrderID, f.ID LIMIT 1) AND f.IsActive = 1
ORDER BY f.OrderID, f.ID;

SELECT q.ID, q.CallScriptID, cs.FormID, q.SetOrder, q.IsFirstQuestion, q.IsRequired, q.IsNextQuestionEnabled, q.MoreInfo, q.MoreInfoBefore, q.WaterMark, q.TypeID, t.Name AS TypeName, q.ValueID, iq.txtValue, w.ID AS WarningsID, w.EndDate AS WarningsEndDate, w.Message AS WarningsMessage, w.RelationId AS WarningsRelationId, w.RelationType AS WarningsRelationType, w.StartDate AS WarningsStartDate
FROM Questions q
JOIN CallScripts cs ON cs.ID = q.CallScriptID
LEFT JOIN QuestionTypes t ON t.ID = q.TypeID
LEFT JOIN idxQuestions iq ON iq.ID = q.ValueID
LEFT JOIN WarningsByQuestions w ON w.ID = (SELECT MAX(ID) FROM WarningsByQuestions WHERE CustomerID = @CustomerID AND RelationId = q.ID AND IsActive = 1 AND (EndDate IS NULL OR EndDate > datetime('now', 'localtime')))
WHERE q.CallScriptID = (SELECT cs.ID FROM CallScripts cs JOIN Sheets f ON f.ID = cs.FormID JOIN Categories ct ON ct.ID = f.CategoryID
    WHERE ct.DepartmentID = @DepartmentID AND ct.IsActive = 1 AND f.IsActive = 1 AND cs.IsActive = 1
    ORDER BY ct.IsDefault DESC, ct.OrderID, ct.ID, f.IsDefault DESC, f.OrderID, f.ID LIMIT 1) AND q.IsActive = 1
UNION ALL
SELECT -1, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL
WHERE NOT EXISTS (SELECT cs.ID FROM CallScripts cs JOIN Sheets f ON f.ID = cs.FormID JOIN Categories ct ON ct.ID = f.CategoryID
    WHERE ct.DepartmentID = @DepartmentID AND ct.IsActive = 1 AND f.IsActive = 1 AND cs.IsActive = 1
    ORDER BY ct.IsDefault DESC, ct.OrderID, ct.ID, f.IsDefault DESC, f.OrderID, f.ID LIMIT 1)
ORDER BY 4;

SELECT a.ID, a.QuestionID, a.NextQuestionID, a.MoreInfo, a.ValueID, ia.txtValue, w.ID AS WarningsID, w.EndDate AS WarningsEndDate, w.Message AS WarningsMessage, w.RelationId AS WarningsRelationId, w.RelationType AS WarningsRelationType, w.StartDate AS WarningsStartDate
FROM QuestionAnswers a
JOIN Questions q ON q.ID = a.QuestionID
LEFT JOIN idxAnswers ia ON ia.ID = a.ValueID
LEFT JOIN WarningsByAnswers w ON w.ID = (SELECT MAX(ID) FROM WarningsByAnswers WHERE CustomerID = @CustomerID AND RelationId = a.ID AND IsActive = 1 AND (EndDate IS NULL OR EndDate > datetime('now', 'localtime')))
WHERE q.CallScriptID = (SELECT cs.ID FROM CallScripts cs JOIN Sheets f ON f.ID = cs.FormID JOIN Categories ct ON ct.ID = f.CategoryID
    WHERE ct.DepartmentID = @DepartmentID AND ct.IsActive = 1 AND f.IsActive = 1 AND cs.IsActive = 1
    ORDER BY ct.IsDefault DESC, ct.OrderID, ct.ID, f.IsDefault DESC, f.OrderID, f.ID LIMIT 1) AND q.IsActive = 1;
