UPDATE Calls SET IsNoDistribution = @IsNoDistribution, NoBillingReasonID = @NoBillingReasonID WHERE ID = @CallID;
