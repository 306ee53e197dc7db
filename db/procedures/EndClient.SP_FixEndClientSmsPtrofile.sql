UPDATE EndClientSmsProfiles SET Message = @Message WHERE FormID = @FormID;
