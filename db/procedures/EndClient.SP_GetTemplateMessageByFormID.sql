SELECT Message FROM EndClientSmsProfiles WHERE FormID = @FormID ORDER BY ID LIMIT 1;
