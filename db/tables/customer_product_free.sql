-- Free-of-charge periods of customers' products and the history of their changes
-- (sp_set_customerProductFree, sp_get_customerProductFree, sp_get_customerProductFreeHistory).

CREATE TABLE "CustomerProductFree" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "customer_product_id" INT NOT NULL,
    "free_start_date" DATETIME,
    "free_end_date" DATETIME,
    "free_type_id" INT
);

CREATE TABLE "CustomerProductFreeHistory" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "free_product_id" INT,
    "customer_product_id" INT NOT NULL,
    "free_start_date" DATETIME,
    "free_end_date" DATETIME,
    "free_type_id" INT,
    "type_action" NVARCHAR,
    "CreateDate" DATETIME NOT NULL
);
