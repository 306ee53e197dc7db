-- Every active periodic (not online) distribution per form, with the call after the last one sent.
SELECT dd.ID, cd.CustomerID, cd.DistributionValue, cd.ID AS DistributionID, dd.FormID, p.Distribution AS DistributionType,
       COALESCE(dd.LastCallID, 0) + 1 AS FromCall, COALESCE(cd.IsSendEmptyEmail, 0) AS IsSendEmptyEmail
FROM CustomerDistributions cd
JOIN DistributuionsDetails dd ON dd.DistributionID = cd.ID AND dd.IsActive = 1
JOIN CustomerProducts cp ON cp.ID = cd.CustomerProductID AND cp.IsActive = 1
JOIN Products p ON p.ID = cp.ProductID AND p.IsActive = 1 AND p.Distribution IN (1, 2, 3)
JOIN Customers c ON c.ID = cd.CustomerID AND c.IsActive = 1
WHERE cd.IsActive = 1 AND cd.IsOnline IS NOT 1;
