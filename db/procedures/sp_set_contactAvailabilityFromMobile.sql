UPDATE Contacts SET TemporaryAvailability = @IsAvailabity
WHERE ID IN (SELECT ContactID FROM SmartPhoneUsers WHERE UserID = @user_id);
INSERT INTO ContactAvailabilityFromMobile (ContactID, ReasonID, TimeIntervalID, IsAvailabity, CreateDate)
SELECT DISTINCT ContactID, @ReasonID, @TimeIntervalID, @IsAvailabity, datetime('now', 'localtime')
FROM SmartPhoneUsers WHERE UserID = @user_id AND ContactID IS NOT NULL;
