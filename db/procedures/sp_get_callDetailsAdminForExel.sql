SELECT e.CallID, c.StartDate, c.TotalTime, u.Username AS UserName, e.FormID, e.FormName, e.CallScriptID, e.ExelString
FROM CallExelStrings e JOIN Calls c ON c.ID = e.CallID LEFT JOIN Users u ON u.ID = c.UserID
WHERE e.CustomerID = @CustomerID
  AND (CASE WHEN COALESCE(@listCalls, '') = '' THEN c.StartDate BETWEEN @fromdate AND @todate
            ELSE ',' || replace(@listCalls, ' ', '') || ',' LIKE '%,' || e.CallID || ',%' END)
ORDER BY e.CallID;
