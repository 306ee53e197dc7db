INSERT INTO Users (Username, FirstName, LastName, Password, IsActive)
SELECT @user_name, @user_first_name, @user_last_name, @user_password, 1 WHERE @type_action = 'insert';
INSERT INTO SmartPhoneUsers (DistributionID, UserID, ContactID, ListDetails)
SELECT @DistributionID, last_insert_rowid(), NULLIF(@ContactID, 0), @listDetails WHERE @type_action = 'insert';
UPDATE Users SET Username = @user_name, FirstName = @user_first_name, LastName = @user_last_name, Password = @user_password
WHERE ID = @user_id AND @type_action = 'update';
UPDATE SmartPhoneUsers SET ContactID = NULLIF(@ContactID, 0), ListDetails = @listDetails
WHERE UserID = @user_id AND DistributionID = @DistributionID AND @type_action = 'update';
DELETE FROM SmartPhoneUsers WHERE UserID = @user_id AND DistributionID = @DistributionID AND @type_action = 'delete';
SELECT u.ID AS user_id, u.Username AS user_name, u.FirstName AS user_first_name, u.LastName AS user_last_name, s.ContactID, s.ListDetails
FROM SmartPhoneUsers s JOIN Users u ON u.ID = s.UserID
WHERE s.DistributionID = @DistributionID
ORDER BY u.ID;
