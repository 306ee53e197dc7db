SELECT ROW_NUMBER() OVER (ORDER BY q.SetOrder, q.ID) AS ID, iq.txtValue AS QuestionText,
       (SELECT CASE WHEN q.TypeID BETWEEN 21 AND 28 THEN cs.FreeAnswerDetails ELSE ia.txtValue END
        FROM CallSteps cs LEFT JOIN QuestionAnswers qa ON qa.ID = cs.AnswerID LEFT JOIN idxAnswers ia ON ia.ID = qa.ValueID
        WHERE cs.CallID = @CallID AND cs.QuestionID = q.ID ORDER BY cs.ID DESC LIMIT 1) AS CallDetails,
       q.SetOrder AS ExelColumnID
FROM CallScripts s JOIN Questions q ON q.CallScriptID = s.ID LEFT JOIN idxQuestions iq ON iq.ID = q.ValueID
WHERE s.FormID = @FormID AND s.IsActive = 1 AND q.IsActive = 1
ORDER BY q.SetOrder, q.ID;
SELECT FormID, ID AS CallScriptID FROM CallScripts WHERE FormID = @FormID AND IsActive = 1;
