-- The bodies of the stored procedures, loaded from db/procedures by db/create.sh and run by
-- HelperCommon.SqlProviders.
CREATE TABLE StoredProcedures (
    Name NVARCHAR PRIMARY KEY COLLATE NOCASE,
    Body NVARCHAR NOT NULL
);
