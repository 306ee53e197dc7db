-- Makes the debits of the month that starts on @firstDay: one per active product of each active
-- customer and of each customer whose service ended on or after @firstDay, except products in a
-- free period on @firstDay. ChargeNumber continues the month's numbering.
INSERT INTO Debits (ChargeNumber, Month, Year, CustomerID, ProductID)
SELECT (SELECT IFNULL(MAX(ChargeNumber), 0) FROM Debits
        WHERE Month = CAST(strftime('%m', @firstDay) AS INTEGER) AND Year = CAST(strftime('%Y', @firstDay) AS INTEGER))
       + row_number() OVER (ORDER BY c.ID, cp.ID),
       CAST(strftime('%m', @firstDay) AS INTEGER), CAST(strftime('%Y', @firstDay) AS INTEGER), c.ID, cp.ProductID
FROM Customers c JOIN CustomerProducts cp ON cp.CustomerID = c.ID AND cp.IsActive = 1
WHERE (c.IsActive = 1 OR (c.IsActive = 0 AND c.EndService >= @firstDay))
  AND NOT EXISTS (SELECT 1 FROM CustomerProductFree f WHERE f.customer_product_id = cp.ID
                  AND f.free_start_date <= @firstDay AND f.free_end_date >= @firstDay);
