/*
 * Checks the data layer: item components spawned from prefabs must read their rows from the game
 * database, and unknown names must give null or an exception. DatabaseManager's table calls must
 * work on a SQLite file and also over SqlClient against the in-process SqlServer. The asserts
 * treat DatabaseManager's bool results as failure flags: false for a call that worked, and true
 * for one that failed, such as creating a table that exists or inserting into one that doesn't.
 * The last test starts the game twice on one fresh database file and expects the same player data
 * both times.
 */
using System;
using System.Data;
using System.IO;
using UnityEngine;
using Xunit;

public class ItemDataTests : GameTest
{
    /// <summary>
    /// Spawns the prefab from Resources and steps the engine one frame before reading the
    /// component, so the item's data is read after a frame has run.
    /// </summary>
    static T Spawned<T>(string prefab) where T : Component
    {
        GameObject item = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefab));
        Engine.Step(Host.Frame);
        return item.GetComponent<T>();
    }

    [Fact]
    public void ItemComponentsLoadTheirDataFromTheDatabase()
    {
        Assert.Equal(Item.TYPE_PICKAXE, Spawned<OdysseyItem>("PickaxeStone").GetItem().item_type);
        Assert.Equal(2, Spawned<OdysseyOre>("OreCopper").GetOre().ore_type);
        Assert.Equal(Ingot.INGOT_BRONZE, Spawned<OdysseyIngot>("IngotBronze").GetOre().ingot_type);
        Assert.Equal(WoodLog.WOODLOG_BASIC, Spawned<OdysseyWoodLog>("WoodLog").GetWoodLog().woodlog_type);
        Armor helmet = Spawned<OdysseyArmor>("HelmetBronze").GetArmor();
        Assert.Equal(Armor.ARMOR_HELMET, helmet.armor_type);
        Assert.Equal(5, helmet.armor_rating);
        Assert.Equal("SwordIron", Spawned<OdysseyWeapon>("SwordIron").GetWeapon().item_name);
    }

    [Fact]
    public void NamesThatAreNotInTheDatabaseGiveNothing()
    {
        Assert.Null(OdysseyDBM.odbm.GetItemByName("Mithril"));

        // Resources.Load gives the prefab asset itself, not a spawned copy, so the rename stays on
        // the loaded asset; the finally block puts the name back even when the assert fails.
        OdysseyItem unknown = Resources.Load<GameObject>("Herb").GetComponent<OdysseyItem>();
        unknown.itemName = "Mithril";
        try
        {
            // Assert.Throws matches the exact type, so LoadItemInfo must throw a plain Exception,
            // not a subclass, while the lookup above gave null for the same name.
            Assert.Throws<Exception>(() => unknown.LoadItemInfo());
        }
        finally
        {
            unknown.itemName = "Herb";
        }
    }
}

public class DatabaseManagerTests
{
    [Fact]
    public void TableCallsWorkOnASQLiteFile()
    {
        // GetTempFileName creates an empty file, which the SQLite connection then opens as its
        // database.
        string file = Path.GetTempFileName();
        DatabaseManager db = new DatabaseManager(true);
        Assert.False(db.ConnectToSQLiteDatabase(file));
        Assert.True(db.IsConnected());

        Assert.False(db.CreateTable("ores", "name TEXT, amount INTEGER"));
        // The table exists now, so this call with other columns fails and returns true.
        Assert.True(db.CreateTable("ores", "name TEXT"));
        Assert.False(db.InsertInto("ores", "name, amount", "'tin', 2"));
        // With no column list the values go to the columns in table order, so this row is coal
        // with amount 5.
        Assert.False(db.InsertInto("ores", "'coal', 5"));
        // A missing table makes the insert fail, so the result is true.
        Assert.True(db.InsertInto("missing", "'coal', 5"));
        Assert.False(db.UpdateWhere("ores", "amount = 3", "name = 'tin'"));
        Assert.False(db.DeleteWhere("ores", "name = 'coal'"));

        // After the update (tin 2 → 3) and the delete of coal, one row remains, tin with 3, which
        // this select and the COUNT below both see; SQLite's INTEGER reads back through GetInt64
        // as a long.
        using (IDataReader r = db.SelectFromWhere("ores", "name, amount", "amount > 1"))
        {
            Assert.True(r.Read());
            Assert.Equal("tin", r.GetString(0));
            Assert.Equal(3L, r.GetInt64(1));
            Assert.False(r.Read());
        }
        using (IDataReader r = db.SelectFrom("ores", "COUNT(*)"))
        {
            Assert.True(r.Read());
            Assert.Equal(1L, r.GetInt64(0));
        }

        // DumpTable prints to Console, so the output is captured and the console put back before
        // the assert. Each row is printed between bars under a header line, and carriage returns
        // are stripped so the check holds for either line ending.
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        db.DumpTable("ores");
        Console.SetOut(console);
        Assert.Equal("ores contents: \n|tin|3|\n", output.ToString().Replace("\r", ""));

        // The first drop removes the table; the second finds none and returns true.
        Assert.False(db.DropTable("ores"));
        Assert.True(db.DropTable("ores"));
        File.Delete(file);
    }

    [Fact]
    public void ConnectToDatabaseTriesTheGivenServer()
    {
        // Starts the stub on a free loopback port; "localhost,port" is SqlClient's form for a
        // server on a given TCP port.
        int port = SqlServer.Start();
        DatabaseManager db = new DatabaseManager(true);
        Assert.False(db.ConnectToDatabase("localhost," + port));
        Assert.True(db.IsConnected());

        Assert.False(db.CreateTable("ores", "name TEXT, amount INTEGER"));
        Assert.True(db.CreateTable("ores", "name TEXT"));
        Assert.False(db.InsertInto("ores", "name, amount", "'tin', 2"));
        // This call is not checked: it only has to run over the SqlClient reader without throwing.
        db.DumpTable("ores");
        Assert.False(db.InsertInto("ores", "'coal', NULL"));
        using (IDataReader r = db.SelectFrom("ores", "name, amount"))
        {
            Assert.True(r.Read());
            Assert.Equal("tin", r.GetString(0));
            // The stub sends every value as text, so the amount reads back as the string "2", and
            // coal's NULL reads back as DBNull.
            Assert.Equal("2", r.GetString(1));
            Assert.True(r.Read());
            Assert.Equal("coal", r.GetString(0));
            Assert.True(r.IsDBNull(1));
            Assert.False(r.Read());
        }

        DatabaseManager unreachable = new DatabaseManager(true);
        // Nothing listens on port 1, so the connect fails within the one-second timeout, and the
        // SqlException comes out of ConnectToDatabase.
        Assert.Throws<System.Data.SqlClient.SqlException>(() => unreachable.ConnectToDatabase("localhost,1;Connect Timeout=1"));
    }

    [Fact]
    public void ANewDatabaseFileGetsTheGameDataOnceAndKeepsIt()
    {
        // A new GUID name gives a path with no file yet, unlike GetTempFileName, so the first
        // start has to create the database. The loop then starts a second host on the same file,
        // and both starts must find user 2 as Bob.
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        for (int start = 0; start < 2; start++)
        {
            Host host = new Host();
            host.network.databaseFile = file;
            host.Run("join 2");
            Assert.Equal("Bob", PlayerAttributesManager.attributeAuthority.GetUsername());
        }
        // The file is still there after both starts, and it is removed here.
        Assert.True(File.Exists(file));
        File.Delete(file);
    }
}
