-- 1: the customer's calls in the range, newest first.
SELECT c.ID AS CallID, c.DepartmentID,
       COALESCE((SELECT s.FormID FROM CallSteps s WHERE s.CallID = c.ID AND s.FormID IS NOT NULL ORDER BY s.ID LIMIT 1), 0) AS FormID,
       c.StartDate, c.EndTime, c.TotalTime, cd.CallString, c.AudioLink,
       CASE WHEN COALESCE(c.AudioLink, '') <> '' THEN 'True' ELSE 'False' END AS IsServiceListening,
       CASE WHEN c.IsDone = 1 THEN 'True' ELSE 'False' END AS isDone
FROM Calls c JOIN Departments d ON d.ID = c.DepartmentID LEFT JOIN CallDescriptions cd ON cd.CallID = c.ID
WHERE d.CustomerID = @CustomerID AND c.StartDate >= @StartDate AND c.StartDate < @EndTime
ORDER BY c.StartDate DESC;
-- 2: the customer's calls today, in the last 7 days and this month.
SELECT COUNT(CASE WHEN date(c.StartDate) = date('now', 'localtime') THEN 1 END) AS countD,
       COUNT(CASE WHEN date(c.StartDate) BETWEEN date('now', 'localtime', '-6 days') AND date('now', 'localtime') THEN 1 END) AS countW,
       COUNT(CASE WHEN date(c.StartDate) BETWEEN date('now', 'localtime', 'start of month') AND date('now', 'localtime') THEN 1 END) AS countM
FROM Calls c JOIN Departments d ON d.ID = c.DepartmentID
WHERE d.CustomerID = @CustomerID;
-- 3, 4, 5: calls per form today, in the last 7 days and this month.
SELECT COUNT(DISTINCT s.CallID) AS countF, s.FormID, f.Name AS FormName
FROM CallSteps s JOIN Calls c ON c.ID = s.CallID JOIN Departments d ON d.ID = c.DepartmentID JOIN Sheets f ON f.ID = s.FormID
WHERE d.CustomerID = @CustomerID AND date(c.StartDate) = date('now', 'localtime')
GROUP BY s.FormID, f.Name;
SELECT COUNT(DISTINCT s.CallID) AS countF, s.FormID, f.Name AS FormName
FROM CallSteps s JOIN Calls c ON c.ID = s.CallID JOIN Departments d ON d.ID = c.DepartmentID JOIN Sheets f ON f.ID = s.FormID
WHERE d.CustomerID = @CustomerID AND date(c.StartDate) BETWEEN date('now', 'localtime', '-6 days') AND date('now', 'localtime')
GROUP BY s.FormID, f.Name;
SELECT COUNT(DISTINCT s.CallID) AS countF, s.FormID, f.Name AS FormName
FROM CallSteps s JOIN Calls c ON c.ID = s.CallID JOIN Departments d ON d.ID = c.DepartmentID JOIN Sheets f ON f.ID = s.FormID
WHERE d.CustomerID = @CustomerID AND date(c.StartDate) BETWEEN date('now', 'localtime', 'start of month') AND date('now', 'localtime')
GROUP BY s.FormID, f.Name;
-- 6: the customer's calls per day in the range.
SELECT CAST(strftime('%d', c.StartDate) AS INTEGER) AS day_id, date(c.StartDate) AS StartDate,
       strftime('%d/%m/%Y', c.StartDate) AS StartDateStr, COUNT(*) AS countC
FROM Calls c JOIN Departments d ON d.ID = c.DepartmentID
WHERE d.CustomerID = @CustomerID AND c.StartDate >= @StartDate AND c.StartDate < @EndTime
GROUP BY date(c.StartDate)
ORDER BY date(c.StartDate);
