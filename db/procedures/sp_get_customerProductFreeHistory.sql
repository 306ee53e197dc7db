-- Every addition and change of the free periods of the customer's products, oldest first.
SELECT h.ID, h.free_product_id, h.customer_product_id, cp.ProductID, h.free_start_date, h.free_end_date,
       h.free_type_id, h.type_action, h.CreateDate
FROM CustomerProductFreeHistory h JOIN CustomerProducts cp ON cp.ID = h.customer_product_id
WHERE cp.CustomerID = @CustomerID
ORDER BY h.ID;
