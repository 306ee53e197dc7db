SELECT ID, Name, Order_ID FROM NotAvailabityTimeIntervals ORDER BY Order_ID;
