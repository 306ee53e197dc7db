SELECT CallString AS CallDescription FROM CallDescriptions WHERE CallID = @CallID ORDER BY ID DESC LIMIT 1;
