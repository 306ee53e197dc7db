SELECT CallID, FormID, FormName, CallScriptID, ExelString FROM CallExelStrings
WHERE CustomerID = @CustomerID
  AND (CASE WHEN COALESCE(@listCalls, '') = '' THEN CallID BETWEEN @fromCall AND @toCall
            ELSE ',' || replace(@listCalls, ' ', '') || ',' LIKE '%,' || CallID || ',%' END)
ORDER BY CallID;
