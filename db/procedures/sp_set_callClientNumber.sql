-- @clientNumber is "answer^number^number@^@answer^number@^@...": each number of 7 to 10 digits is stored.
INSERT INTO CallClientNumbers (CallID, StepNumber, ClientNumber)
WITH RECURSIVE part(token, rest) AS (
    SELECT NULL, replace(@clientNumber, '@^@', '^') || '^'
    UNION ALL
    SELECT substr(rest, 1, instr(rest, '^') - 1), substr(rest, instr(rest, '^') + 1) FROM part WHERE rest <> ''
)
SELECT DISTINCT @CallID, @StepNumber, token FROM part
WHERE length(token) BETWEEN 7 AND 10 AND token NOT GLOB '*[^0-9]*';
SELECT ClientNumber FROM CallClientNumbers WHERE CallID = @CallID;
SELECT COUNT(DISTINCT CallID) AS ClientCount FROM CallClientNumbers
WHERE CallID <> @CallID AND ClientNumber IN (SELECT ClientNumber FROM CallClientNumbers WHERE CallID = @CallID);
