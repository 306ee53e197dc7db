SELECT ID, Name, IsActive FROM AreaCodes;
