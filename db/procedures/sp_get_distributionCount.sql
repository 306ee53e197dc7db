-- The distributions GetAllDistributionByCustomerID lists: those whose product is active and distributes.
SELECT COUNT(*) FROM CustomerDistributions cd
JOIN CustomerProducts cp ON cp.ID = cd.CustomerProductID
JOIN Products p ON p.ID = cp.ProductID
WHERE cd.CustomerID = @CustomerID AND p.IsActive = 1 AND p.Distribution <> 0;
