/*
 * Opens a new SQLite connection on each call, from a path the caller passes, and closes it when
 * the call ends, so no connection is shared between calls. The static Create methods set up the
 * address-book and NG-dictionary tables, and the instance methods read or empty them. Columns have
 * quoted Japanese names, and the readers fetch them by those names.
 */
using System.Data;
using System.Data.SQLite;
using ObneRel.Models;

namespace ObneRel.Services
{
    /// <summary>
    /// 住所録とNG辞書（SQLite）へのアクセス
    /// </summary>
    public class DatabaseService
    {
        public static DatabaseService Instance { get; } = new DatabaseService();

        /// <summary>NG辞書を作成したときに入れる機種依存文字</summary>
        private static readonly string[] DefaultNGWords = { "①", "②", "③", "④", "⑤", "⑥", "⑦", "⑧", "⑨", "⑩", "㈱", "㈲", "℡" };

        /// <summary>
        /// The caller owns the returned connection and disposes it; SQLite creates the database
        /// file if it is not there.
        /// </summary>
        private static SQLiteConnection Open(string dbPath)
        {
            var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;");
            conn.Open();
            return conn;
        }

        /// <summary>住所録のテーブルを作成（既にあれば何もしない）</summary>
        public static void CreateDatabaseAddress(string dbPath)
        {
            using var conn = Open(dbPath);
            using var cmd = new SQLiteCommand("CREATE TABLE IF NOT EXISTS Table_Address (\"町字ID\" TEXT, \"住所\" TEXT, \"フリガナ\" TEXT);", conn);
            cmd.ExecuteNonQuery();
        }

        /// <summary>NG辞書のテーブルを作成し、作成したときだけ既定のNGワードを入れる</summary>
        public static void CreateDatabaseNGDictionary(string dbPath)
        {
            using var conn = Open(dbPath);
            using var exists = new SQLiteCommand("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = 'Table_NGDictionary';", conn);
            // Checking first, instead of using CREATE IF NOT EXISTS, leaves an existing dictionary
            // exactly as it is, so the defaults are only ever added to a new table.
            if (Convert.ToInt64(exists.ExecuteScalar()) > 0)
                return;

            // The table and its default words commit together. If an insert fails, the uncommitted
            // transaction rolls back on dispose and no table is left, so the next call tries
            // again.
            using var tran = conn.BeginTransaction();
            using (var create = new SQLiteCommand("CREATE TABLE Table_NGDictionary (\"NGワード\" TEXT);", conn, tran))
                create.ExecuteNonQuery();
            using var insert = new SQLiteCommand("INSERT INTO Table_NGDictionary (\"NGワード\") VALUES (@word);", conn, tran);
            // One parameter is reused and only its value changes, so all thirteen defaults run
            // through the same command.
            var word = insert.Parameters.Add("@word", DbType.String);
            foreach (var w in DefaultNGWords)
            {
                word.Value = w;
                insert.ExecuteNonQuery();
            }
            tran.Commit();
        }

        /// <summary>住所録を検索</summary>
        public List<List_Address> LoadData_Address(string query, string dbPath, Dictionary<string, object> parameters)
        {
            using var conn = Open(dbPath);
            // The caller supplies the query, and it must return the columns 町字ID, 住所 and フリガナ, or
            // the lookups by name below throw.
            using var cmd = new SQLiteCommand(query, conn);
            foreach (var p in parameters)
                cmd.Parameters.AddWithValue(p.Key, p.Value);

            var list = new List<List_Address>();
            using var reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                list.Add(new List_Address
                {
                    MachiazaId = reader["町字ID"].ToString(),
                    Address = reader["住所"].ToString(),
                    Kana = reader["フリガナ"].ToString(),
                });
            }
            return list;
        }

        /// <summary>住所録を空にする</summary>
        public void AddressBookClear(string dbPath)
        {
            using var conn = Open(dbPath);
            using var cmd = new SQLiteCommand("DELETE FROM Table_Address;", conn);
            cmd.ExecuteNonQuery();
        }

        /// <summary>NG辞書のNGワード一覧</summary>
        public List<string> LoadData_NGDictionary(string dbPath)
        {
            using var conn = Open(dbPath);
            using var cmd = new SQLiteCommand("SELECT \"NGワード\" FROM Table_NGDictionary;", conn);
            using var reader = cmd.ExecuteReader();
            var words = new List<string>();
            while (reader.Read())
                words.Add(reader[0].ToString() ?? "");
            return words;
        }
    }
}
