-- ADD makes a new active script for the form (the old one becomes inactive), EDIT answers the
-- active script, DELETE deactivates it. -999 when the form does not exist or EDIT finds no script.
UPDATE CallScripts SET IsActive = 0
WHERE FormID = @FormID AND IsActive = 1 AND @TypeAction IN ('ADD', 'DELETE');
INSERT INTO CallScripts (FormID, IsActive, Created)
SELECT @FormID, 1, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')
WHERE @TypeAction = 'ADD' AND EXISTS (SELECT 1 FROM Sheets WHERE ID = @FormID);
SELECT CASE
    WHEN NOT EXISTS (SELECT 1 FROM Sheets WHERE ID = @FormID) THEN -999
    WHEN @TypeAction = 'ADD' THEN last_insert_rowid()
    WHEN @TypeAction = 'EDIT' THEN COALESCE((SELECT MAX(ID) FROM CallScripts WHERE FormID = @FormID AND IsActive = 1), -999)
    ELSE 0 END;
