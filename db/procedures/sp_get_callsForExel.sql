SELECT e.CallID, c.StartDate, e.FormID, e.FormName, e.CallScriptID, e.ExelString
FROM CallExelStrings e JOIN Calls c ON c.ID = e.CallID
WHERE e.CustomerID = @CustomerID AND e.CallID > COALESCE(@lastID, 0)
  AND (CASE WHEN COALESCE(@listCalls, '') = '' THEN c.StartDate BETWEEN @fromdate AND @todate
            ELSE ',' || replace(@listCalls, ' ', '') || ',' LIKE '%,' || e.CallID || ',%' END)
ORDER BY e.CallID;
