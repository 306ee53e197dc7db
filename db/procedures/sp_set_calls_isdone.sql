UPDATE Calls SET IsDone = @IsDone WHERE ID = @CallID;
