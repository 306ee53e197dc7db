-- type_action 'edit' changes the free period @free_product_id; any other action adds a new one.
-- Each call is written to the history. Answers the free period's ID.
INSERT INTO CustomerProductFree (customer_product_id, free_start_date, free_end_date, free_type_id)
SELECT @customer_product_id, @free_start_date, @free_end_date, @free_type_id WHERE @type_action IS NOT 'edit';
UPDATE CustomerProductFree
SET customer_product_id = @customer_product_id, free_start_date = @free_start_date, free_end_date = @free_end_date, free_type_id = @free_type_id
WHERE ID = @free_product_id AND @type_action = 'edit';
INSERT INTO CustomerProductFreeHistory (free_product_id, customer_product_id, free_start_date, free_end_date, free_type_id, type_action, CreateDate)
VALUES (CASE WHEN @type_action = 'edit' THEN @free_product_id ELSE last_insert_rowid() END,
        @customer_product_id, @free_start_date, @free_end_date, @free_type_id, @type_action, datetime('now', 'localtime'));
SELECT free_product_id FROM CustomerProductFreeHistory WHERE ID = last_insert_rowid();
