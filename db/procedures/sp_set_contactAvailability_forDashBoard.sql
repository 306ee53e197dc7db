UPDATE Contacts SET TemporaryAvailability = @TemporaryAvailability WHERE ID = @ID;
