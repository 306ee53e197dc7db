SELECT ID, Name FROM ReasonsNoDistributions WHERE IsActive = 1;
