-- The question and the next question are found by their ValueID among the script's active
-- questions (@NextQuestionID when no next ValueID is given). @QuestionAnswerID 0 inserts the
-- answer, which takes over the warnings of the answer it copies (@PrevQuestionAnswerID).
INSERT INTO QuestionAnswers (QuestionID, NextQuestionID, ValueID, MoreInfo, IsActive)
SELECT (SELECT MAX(ID) FROM Questions WHERE CallScriptID = @CallScriptID AND ValueID = @QuestionValueID AND IsActive = 1),
    COALESCE((SELECT MAX(ID) FROM Questions WHERE CallScriptID = @CallScriptID AND ValueID = @NextQuestionValueID AND IsActive = 1), NULLIF(@NextQuestionID, 0)),
    @AnswerValueID, @MoreInfo, 1
WHERE @QuestionAnswerID = 0;
UPDATE Warnings SET RelationId = last_insert_rowid()
WHERE @QuestionAnswerID = 0 AND RelationType = 6 AND RelationId = @PrevQuestionAnswerID;
UPDATE QuestionAnswers SET ValueID = @AnswerValueID, MoreInfo = @MoreInfo,
    NextQuestionID = COALESCE((SELECT MAX(ID) FROM Questions WHERE CallScriptID = @CallScriptID AND ValueID = @NextQuestionValueID AND IsActive = 1), NULLIF(@NextQuestionID, 0))
WHERE ID = @QuestionAnswerID AND @QuestionAnswerID <> 0;
SELECT CASE WHEN @QuestionAnswerID = 0 THEN last_insert_rowid() ELSE @QuestionAnswerID END;
