/*
 * Runs SQLiteDB against a new database file for each test instance, each holding an empty table t.
 * It checks statements, queries, all-or-nothing transactions, the key setting, null parameters and
 * blobs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Xunit;

namespace Melrovik.Client.AutoUpdater.Tests
{
    public class SQLiteDBTests
    {
        /// <summary>
        /// A new folder for each test instance means every test starts from an empty database that
        /// the constructor builds.
        /// </summary>
        readonly SQLiteDB _db = SQLiteDB.GetDatabase("Data Source=" + Path.Combine(TestFolder.New(), "client.db"));

        public SQLiteDBTests()
        {
            _db.ExecuteNonQuery("create table t(id integer primary key, name text, img blob)");
        }

        SQLiteParameter Id(int id)
        {
            return _db.MakeSQLiteParameter("@id", DbType.Int32, id);
        }

        [Fact]
        public void RunsStatementsAndQueries()
        {
            // The " ; " item holds no real statement, yet the transaction must still commit the
            // first insert.
            _db.ExecuteTrans(new List<string> { "insert into t(id, name) values(1, 'a')", " ; " });
            _db.ExecuteNonQuery("insert into t(id, name) values(@id, @name)", Id(5), _db.MakeSQLiteParameter("@name", DbType.String, 20, "b"));

            Assert.Equal(2, _db.GetRecordCount("t"));
            // GetMaxID gives the highest id, 5, not the row count of 2.
            Assert.Equal(5, _db.GetMaxID("id", "t"));
            Assert.True(_db.Exists("select count(1) from t where id = @id", Id(5)));
            // Exists reads the count query's result, and a count of 0 gives false.
            Assert.False(_db.Exists("select count(1) from t where name = 'z'"));
            Assert.Equal("b", _db.ExecuteScalar<string>("select name from t where id = @id", Id(5)));
            using (SQLiteDataReader reader = _db.ExecuteReader("select name from t where id = @id", Id(1)))
            {
                Assert.True(reader.Read());
                Assert.Equal("a", reader.GetString(0));
            }
            Assert.Equal(2, _db.ExecuteTable("select * from t").Rows.Count);
            Assert.Single(_db.ExecuteDataTable("select * from t where id = @id", Id(1)).Rows);
            // ExecuteDataSet names its table "ds".
            Assert.Equal(2, _db.ExecuteDataSet("select * from t").Tables["ds"].Rows.Count);
        }

        [Fact]
        public void OneFailureInExecuteTransRollsBackTheWholeTransaction()
        {
            // The second insert repeats primary key 1, so its failure must undo the first insert
            // as well.
            Assert.ThrowsAny<Exception>(() => _db.ExecuteTrans(new List<string> { "insert into t(id) values(1)", "insert into t(id) values(1)" }));
            Hashtable sqlList = new Hashtable();
            // In the Hashtable form each key is an SQL text and each value its parameters; both
            // insert id 2, so whichever runs second fails and t stays empty.
            sqlList.Add("insert into t(id) values(@id)", new[] { Id(2) });
            sqlList.Add("insert into t(id, name) values(@id, 'x')", new[] { Id(2) });
            Assert.ThrowsAny<Exception>(() => _db.ExecuteTrans(sqlList));

            Assert.Equal(0, _db.GetRecordCount("t"));
        }

        [Fact]
        public void SetPasswordAppliesTheKeyToLaterConnections()
        {
            // SetPassword affects later connections, so its effect shows only when the next call
            // opens one.
            _db.SetPassword();

            // Debian's libsqlite3 has no encryption, so applying the key fails there.
            Assert.Throws<EntryPointNotFoundException>(() => _db.GetRecordCount("t"));
        }

        [Fact]
        public void StoresNullParametersAsNullAndImagesAsBytes()
        {
            byte[] image = { 0x89, 0x50, 0x4E, 0x47, 0x00, 0xFF };

            // A null value becomes SQL NULL, which the "is null" query below confirms.
            _db.ExecuteNonQuery("insert into t(id, name) values(@id, @name)", Id(1), _db.MakeSQLiteParameter("@name", DbType.String, null));
            // The image holds 0x00 and 0xFF, so reading it back equal shows the bytes bound to @fs
            // are stored unchanged.
            _db.ExecuteInsertImg("insert into t(id, img) values(2, @fs)", image);

            Assert.True(_db.Exists("select count(1) from t where id = 1 and name is null"));
            Assert.Equal(image, _db.ExecuteScalar<byte[]>("select img from t where id = 2"));
        }
    }
}
