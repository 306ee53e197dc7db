INSERT INTO Contacts (DepartmentID, FirsName, LastName, Phone, Cellular, Fax, Job, Email, IsActive)
VALUES (@DepartmentID, @FirsName, @LastName, @Phone, @Cellular, @Fax, @Job, @Email, 1);
SELECT last_insert_rowid();
