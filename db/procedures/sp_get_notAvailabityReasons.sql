SELECT ID, Name, Order_ID FROM NotAvailabityReasons ORDER BY Order_ID;
