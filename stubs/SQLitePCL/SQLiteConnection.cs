// Stands in for the legacy portable SQLitePCL API (SQLiteConnection, ISQLiteStatement, SQLiteOpen,
// SQLiteResult) that UpgradeService reads the old app's database with: a small replacement over
// SQLitePCLRaw (served), whose raw API shares the namespace SQLitePCL under other type names.
using System;

namespace SQLitePCL
{
    public enum SQLiteOpen
    {
        READONLY,
        READWRITE
    }

    /// <summary>
    /// Only five of SQLite's result codes are named here, while the library's SQLiteResult names
    /// the others too, such as BUSY's neighbours LOCKED and CONSTRAINT; Step casts the raw code, so
    /// only ROW and DONE come back from it.
    /// </summary>
    public enum SQLiteResult
    {
        OK = 0,
        ERROR = 1,
        BUSY = 5,
        ROW = 100,
        DONE = 101
    }

    public class SQLiteException : Exception
    {
        public SQLiteException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The library's ISQLiteStatement also binds parameters, resets, and reads columns by index;
    /// this stub's statement has only Step and the by-name indexer.
    /// </summary>
    public interface ISQLiteStatement : IDisposable
    {
        SQLiteResult Step();
        object this[string name] { get; }
    }

    public class SQLiteConnection : IDisposable
    {
        static SQLiteConnection()
        {
            Batteries_V2.Init();
        }

        readonly sqlite3 db;

        public SQLiteConnection(string fileName, SQLiteOpen openFlag)
        {
            int flags = openFlag == SQLiteOpen.READONLY ? raw.SQLITE_OPEN_READONLY : raw.SQLITE_OPEN_READWRITE | raw.SQLITE_OPEN_CREATE;
            int rc = raw.sqlite3_open_v2(fileName, out db, flags, null);
            if (rc != raw.SQLITE_OK)
            {
                string message = db == null ? "Unable to open the database file" : raw.sqlite3_errmsg(db).utf8_to_string();
                db?.Dispose();
                throw new SQLiteException(message);
            }
        }

        public ISQLiteStatement Prepare(string sql)
        {
            if (raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt stmt) != raw.SQLITE_OK)
            {
                stmt?.Dispose();
                throw new SQLiteException(raw.sqlite3_errmsg(db).utf8_to_string());
            }
            return new Statement(db, stmt);
        }

        public void Dispose()
        {
            db.Dispose();
        }

        class Statement : ISQLiteStatement
        {
            readonly sqlite3 db;
            readonly sqlite3_stmt stmt;

            public Statement(sqlite3 db, sqlite3_stmt stmt)
            {
                this.db = db;
                this.stmt = stmt;
            }

            public SQLiteResult Step()
            {
                int rc = raw.sqlite3_step(stmt);
                if (rc != raw.SQLITE_ROW && rc != raw.SQLITE_DONE)
                    throw new SQLiteException(raw.sqlite3_errmsg(db).utf8_to_string());
                return (SQLiteResult)rc;
            }

            /// <summary>The current row's column by name: long, double, string, byte[] or null.</summary>
            public object this[string name]
            {
                get
                {
                    for (int i = 0; i < raw.sqlite3_column_count(stmt); i++)
                    {
                        if (raw.sqlite3_column_name(stmt, i).utf8_to_string() == name)
                            return Column(i);
                    }
                    throw new ArgumentOutOfRangeException(nameof(name), name, "No such column");
                }
            }

            object Column(int i)
            {
                switch (raw.sqlite3_column_type(stmt, i))
                {
                    case raw.SQLITE_INTEGER: return raw.sqlite3_column_int64(stmt, i);
                    case raw.SQLITE_FLOAT: return raw.sqlite3_column_double(stmt, i);
                    case raw.SQLITE_TEXT: return raw.sqlite3_column_text(stmt, i).utf8_to_string();
                    case raw.SQLITE_BLOB: return raw.sqlite3_column_blob(stmt, i).ToArray();
                    default: return null;
                }
            }

            public void Dispose()
            {
                stmt.Dispose();
            }
        }
    }
}
