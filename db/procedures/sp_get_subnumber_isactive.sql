SELECT CASE WHEN EXISTS (SELECT 1 FROM Customers WHERE SubscriberNum = @SubscriberNum AND IsActive = 1)
            THEN '1' ELSE '0' END AS isExistSubNum;
