#!/usr/bin/env bash
# Creates the database file $1 from db/schema.sql and db/tables, and loads db/procedures into it.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
db="$1"
rm -f "$db"
cat "$here/schema.sql" "$here"/tables/*.sql | sqlite3 "$db"
for f in "$here"/procedures/*.sql; do
    [ -e "$f" ] || continue
    sqlite3 "$db" "INSERT INTO StoredProcedures (Name, Body) VALUES ('$(basename "$f" .sql)', readfile('$f'));"
done
