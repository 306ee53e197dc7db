-- @QuestionID 0 inserts the question into the script, otherwise it is updated. A new question
-- takes over the warnings of the question it copies (@PrevQuestionID).
INSERT INTO Questions (CallScriptID, SetOrder, ValueID, TypeID, IsFirstQuestion, IsRequired, IsActive,
    IsNextQuestionEnabled, MoreInfo, MoreInfoBefore, WaterMark)
SELECT @CallScriptID, @SetOrder, @ValueID, @TypeID, @IsFirstQuestion, @IsRequired, @IsActive,
    @IsNextQuestionEnabled, @MoreInfo, @MoreInfoBefore, @WaterMark
WHERE @QuestionID = 0;
UPDATE Warnings SET RelationId = last_insert_rowid()
WHERE @QuestionID = 0 AND RelationType = 5 AND RelationId = @PrevQuestionID;
UPDATE Questions SET SetOrder = @SetOrder, ValueID = @ValueID, TypeID = @TypeID, IsFirstQuestion = @IsFirstQuestion,
    IsRequired = @IsRequired, IsActive = @IsActive, IsNextQuestionEnabled = @IsNextQuestionEnabled,
    MoreInfo = @MoreInfo, MoreInfoBefore = @MoreInfoBefore, WaterMark = @WaterMark
WHERE ID = @QuestionID AND @QuestionID <> 0;
SELECT CASE WHEN @QuestionID = 0 THEN last_insert_rowid() ELSE @QuestionID END;
