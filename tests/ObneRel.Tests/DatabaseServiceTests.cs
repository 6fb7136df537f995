/*
 * Exercises DatabaseService on SQLite files in a temporary folder of each test's own, which
 * xUnit's per-test instance creates and Dispose deletes with everything in it. The address book is
 * created, filled through Insert, queried with the same kind of SQL the pages pass in, and
 * cleared. A second create call is checked to keep the data, and the NG dictionary to be seeded
 * with its defaults only when first made.
 */
using System.Data.SQLite;
using ObneRel.Services;
using Xunit;

namespace ObneRel.Tests;

public sealed class DatabaseServiceTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("obnerel-").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    private string DbPath(string name) => Path.Combine(_folder, name);

    /// <summary>Fills the address book with the INSERT that Page3_AddressViewModel's imports use.</summary>
    internal static void Insert(string dbPath, params (string Id, string Address, string Kana)[] rows)
    {
        // Opens one connection for all rows and runs a parameterised INSERT per row. Table_Address
        // must already exist, so CreateDatabaseAddress comes first, as every caller here does.
        using var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;");
        conn.Open();
        foreach (var row in rows)
        {
            using var insert = new SQLiteCommand(
                "INSERT INTO Table_Address (\"町字ID\", \"住所\", \"フリガナ\") VALUES (@id, @addr, @kana);", conn);
            insert.Parameters.AddWithValue("@id", row.Id);
            insert.Parameters.AddWithValue("@addr", row.Address);
            insert.Parameters.AddWithValue("@kana", row.Kana);
            insert.ExecuteNonQuery();
        }
    }

    [Fact]
    public void AddressBook_IsCreatedFilledListedSearchedAndCleared()
    {
        var db = DbPath("AddressBook.db");
        var service = DatabaseService.Instance;
        DatabaseService.CreateDatabaseAddress(db);
        Insert(db, ("0001001", "北海道札幌市中央区北一条西", "ホッカイドウサッポロシチュウオウクキタ1ジョウニシ"),
                   ("0002001", "東京都千代田区丸の内", "トウキョウトチヨダクマルノウチ"));

        // The caller passes the whole SQL; an empty dictionary means the query binds no
        // parameters.
        var all = service.LoadData_Address("SELECT * FROM Table_Address", db, new Dictionary<string, object>());
        Assert.Equal(new[] { "0001001", "0002001" }, all.Select(a => a.MachiazaId));
        Assert.Equal("東京都千代田区丸の内", all[1].Address);
        Assert.Equal("トウキョウトチヨダクマルノウチ", all[1].Kana);

        // Page3 の住所検索
        var byAddress = service.LoadData_Address("SELECT * FROM Table_Address WHERE 住所 LIKE '%' || @keyword || '%'", db,
            new Dictionary<string, object> { { "@keyword", "千代田" } });
        // The keyword is bound as a parameter and wrapped in % by SQL concatenation, so it matches
        // anywhere in 住所; 千代田 is in only one address.
        Assert.Equal("0002001", Assert.Single(byAddress).MachiazaId);

        // Page1 のフリガナ検索
        var byKana = service.LoadData_Address("SELECT * FROM Table_Address WHERE フリガナ LIKE '%' || @keyword || '%'", db,
            new Dictionary<string, object> { { "@keyword", "サッポロ" } });
        Assert.Equal("0001001", Assert.Single(byKana).MachiazaId);

        service.AddressBookClear(db);
        Assert.Empty(service.LoadData_Address("SELECT * FROM Table_Address", db, new Dictionary<string, object>()));
    }

    [Fact]
    public void CreateDatabaseAddress_AtEveryStart_KeepsTheAddressesAlreadyImported()
    {
        var db = DbPath("AddressBook.db");
        DatabaseService.CreateDatabaseAddress(db);
        Insert(db, ("0001001", "北海道札幌市", "ホッカイドウサッポロシ"));

        // Running the create again, as each start does, must neither drop nor recreate the table.
        DatabaseService.CreateDatabaseAddress(db);

        Assert.Single(DatabaseService.Instance.LoadData_Address("SELECT * FROM Table_Address", db, new Dictionary<string, object>()));
    }

    [Fact]
    public void NGDictionary_IsFilledWithTheDefaultsOnlyWhenCreated()
    {
        var db = DbPath("NGDictionary.db");
        DatabaseService.CreateDatabaseNGDictionary(db);
        var words = DatabaseService.Instance.LoadData_NGDictionary(db);
        Assert.Contains("①", words);
        Assert.Contains("㈱", words);

        // A second create neither re-adds the defaults nor removes any, so the word list is
        // unchanged.
        DatabaseService.CreateDatabaseNGDictionary(db);

        Assert.Equal(words, DatabaseService.Instance.LoadData_NGDictionary(db));
    }
}
