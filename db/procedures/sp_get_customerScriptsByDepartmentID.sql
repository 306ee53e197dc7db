-- The active forms of the department, the active questions of their active call scripts and their
-- answers; each question and answer with its current warning.
SELECT f.ID AS FormID, f.CategoryID
FROM Sheets f JOIN Categories ct ON ct.ID = f.CategoryID JOIN Departments d ON d.ID = ct.DepartmentID
WHERE d.ID = @DepartmentID AND d.CustomerID = @CustomerID AND ct.IsActive = 1 AND f.IsActive = 1
ORDER BY ct.OrderID, ct.ID, f.OrderID, f.ID;

SELECT q.ID, q.CallScriptID, cs.FormID, q.SetOrder, q.IsFirstQuestion, q.IsRequired, q.IsNextQuestionEnabled, q.MoreInfo, q.MoreInfoBefore, q.WaterMark, q.TypeID, t.Name AS TypeName, q.ValueID, iq.txtValue, w.ID AS WarningsID, w.EndDate AS WarningsEndDate, w.Message AS WarningsMessage, w.RelationId AS WarningsRelationId, w.RelationType AS WarningsRelationType, w.StartDate AS WarningsStartDate
FROM Questions q
JOIN CallScripts cs ON cs.ID = q.CallScriptID
LEFT JOIN QuestionTypes t ON t.ID = q.TypeID
LEFT JOIN idxQuestions iq ON iq.ID = q.ValueID
JOIN Sheets f ON f.ID = cs.FormID JOIN Categories ct ON ct.ID = f.CategoryID
LEFT JOIN WarningsByQuestions w ON w.ID = (SELECT MAX(ID) FROM WarningsByQuestions WHERE CustomerID = @CustomerID AND RelationId = q.ID AND IsActive = 1 AND (EndDate IS NULL OR EndDate > datetime('now', 'localtime')))
WHERE ct.DepartmentID = @DepartmentID AND cs.IsActive = 1 AND q.IsActive = 1
ORDER BY q.SetOrder;

SELECT a.ID, a.QuestionID, a.NextQuestionID, a.MoreInfo, a.ValueID, ia.txtValue, w.ID AS WarningsID, w.EndDate AS WarningsEndDate, w.Message AS WarningsMessage, w.RelationId AS WarningsRelationId, w.RelationType AS WarningsRelationType, w.StartDate AS WarningsStartDate
FROM QuestionAnswers a
JOIN Questions q ON q.ID = a.QuestionID
JOIN CallScripts cs ON cs.ID = q.CallScriptID JOIN Sheets f ON f.ID = cs.FormID JOIN Categories ct ON ct.ID = f.CategoryID
LEFT JOIN idxAnswers ia ON ia.ID = a.ValueID
LEFT JOIN WarningsByAnswers w ON w.ID = (SELECT MAX(ID) FROM WarningsByAnswers WHERE CustomerID = @CustomerID AND RelationId = a.ID AND IsActive = 1 AND (EndDate IS NULL OR EndDate > datetime('now', 'localtime')))
WHERE ct.DepartmentID = @DepartmentID AND cs.IsActive = 1 AND q.IsActive = 1;
