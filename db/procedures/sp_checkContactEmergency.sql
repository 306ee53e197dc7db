SELECT CASE WHEN (IFNULL(@ContactID, 0) <= 0 OR EXISTS (SELECT 1 FROM Contacts WHERE ID = @ContactID AND DepartmentID = @DepartmentID))
             AND (IFNULL(@EmergencyID, 0) <= 0 OR EXISTS (SELECT 1 FROM EmergencyMessages WHERE ID = @EmergencyID AND DepartmentID = @DepartmentID))
            THEN 1 ELSE 0 END AS IsValid;
