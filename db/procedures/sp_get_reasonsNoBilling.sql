SELECT ID, Name FROM ReasonsNoBillings WHERE isActive = 1;
