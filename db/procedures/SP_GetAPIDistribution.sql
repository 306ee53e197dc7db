SELECT BasicURL, URLParameters FROM APIDistributions WHERE CustomerID = @CustomerID AND FormID = @FormID AND IsActive = 1;
