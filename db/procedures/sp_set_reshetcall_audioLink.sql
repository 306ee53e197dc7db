UPDATE Calls SET CallCenterAudioLink = @AudioLink WHERE ReshetCallUUID = @ReshetCallUUID;
