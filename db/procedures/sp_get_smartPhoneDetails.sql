SELECT ID, CustomerID, DistributionValue, IsActive FROM CustomerDistributions WHERE ID = @DistributionID;
SELECT u.ID AS user_id, u.Username AS user_name, u.FirstName AS user_first_name, u.LastName AS user_last_name, s.ContactID, s.ListDetails
FROM SmartPhoneUsers s JOIN Users u ON u.ID = s.UserID
WHERE s.DistributionID = @DistributionID
ORDER BY u.ID;
