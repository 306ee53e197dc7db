UPDATE CallDescriptions
SET CustomerID = @CustomerID, DepartmentID = @DepartmentID, XmlString = @XmlString, SmsString = @SmsString,
    HtmlString = @HtmlString, CallString = @CallString
WHERE CallID = @CallID;
INSERT INTO CallDescriptions (CallID, CustomerID, DepartmentID, XmlString, SmsString, HtmlString, CallString)
SELECT @CallID, @CustomerID, @DepartmentID, @XmlString, @SmsString, @HtmlString, @CallString
WHERE NOT EXISTS (SELECT 1 FROM CallDescriptions WHERE CallID = @CallID);
