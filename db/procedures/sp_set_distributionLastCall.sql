UPDATE DistributuionsDetails SET LastCallID = @LastCallID
WHERE FormID = @FormID AND IsActive = 1 AND DistributionID IN
    (SELECT ID FROM CustomerDistributions WHERE CustomerID = @CustomerID AND DistributionValue = @DistributionValue);
