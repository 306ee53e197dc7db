SELECT ID, Name FROM CallActionStatuses WHERE IsActive = 1;
