-- The free periods of the customer's products.
SELECT f.ID AS free_product_id, f.customer_product_id, cp.ProductID, f.free_start_date, f.free_end_date, f.free_type_id
FROM CustomerProductFree f JOIN CustomerProducts cp ON cp.ID = f.customer_product_id
WHERE cp.CustomerID = @CustomerID
ORDER BY f.free_start_date, f.ID;
