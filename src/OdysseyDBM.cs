/*
 * Wraps a DatabaseManager and turns parameterized SQL into Item objects and their kinds. Every
 * public lookup goes through Query, which binds values as @p0, @p1 and so on. The composite
 * lookups (inventory, armor, holding, recipe and the item kinds) first fetch ids, then run one
 * further item query per id through GetItemById or GetItemByName. GameNetworkManager.OnStartServer
 * sets the shared instance odbm, which stays null until then.
 */
using System;
using System.Collections.Generic;
using System.Data;
using UnityEngine;

/// <summary>
/// The game's lookups in its database: users, player profiles, items and recipes.
/// A name or id that is not in the database gives null.
/// </summary>
public class OdysseyDBM
{
    public static OdysseyDBM odbm;

    private DatabaseManager dbm;

    /// <summary>
    /// ReadItem reads these columns by position 0 to 6 in the Item constructor's order, so their
    /// order here must match.
    /// </summary>
    private static readonly string ITEM_COLUMNS = "item_id, item_name, item_weight, item_value, item_type, item_material, item_prefab";

    public OdysseyDBM(DatabaseManager dbm)
    {
        this.dbm = dbm;
    }

    // Runs a query whose values are given as the parameters @p0, @p1, ...
    private IDataReader Query(string sql, params object[] values)
    {
        IDbCommand c = dbm.CreateCommand();
        c.CommandText = sql;
        for (int i = 0; i < values.Length; i++)
        {
            IDbDataParameter p = c.CreateParameter();
            p.ParameterName = "@p" + i;
            p.Value = values[i];
            c.Parameters.Add(p);
        }

        return c.ExecuteReader();
    }

    // The first column of the first row, or null.
    private object QueryValue(string sql, params object[] values)
    {
        using (IDataReader r = Query(sql, values))
        {
            return r.Read() && !r.IsDBNull(0) ? r.GetValue(0) : null;
        }
    }

    public string UserIdToUserName(string userid)
    {
        return (string)QueryValue("SELECT user_name FROM users WHERE user_id = @p0;", userid);
    }

    public string GetUserTitle(string userid)
    {
        return (string)QueryValue("SELECT title FROM users WHERE user_id = @p0;", userid);
    }

    public PlayerInventory GetPlayerInventory(string userid)
    {
        PlayerInventory inventory = new PlayerInventory();
        using (IDataReader r = Query("SELECT inv_row, inv_col, item_id FROM player_inventory WHERE user_id = @p0;", userid))
        {
            while (r.Read())
            {
                // A row's item_id that is not in items gives a null item, so that slot stays
                // empty. A row outside 0–3 or a column outside 0–2 throws from Set.
                inventory.Set(Convert.ToInt32(r.GetValue(0)), Convert.ToInt32(r.GetValue(1)), GetItemById(r.GetString(2)));
            }
        }

        return inventory;
    }

    public PlayerArmor GetPlayerEquipedArmor(string userid)
    {
        PlayerArmor armor = new PlayerArmor();
        foreach (string item_id in QueryIds("SELECT item_id FROM player_armor WHERE user_id = @p0;", userid))
        {
            Armor piece = GetArmor(item_id);
            // Each piece goes into the slot of its armor_type, so a later row of the same type
            // replaces an earlier one.
            armor.equipped[piece.armor_type] = piece;
        }

        return armor;
    }

    public PlayerHolding GetPlayerHolding(string userid)
    {
        PlayerHolding holding = new PlayerHolding();
        // Two separate queries. With no player_holding row both values are null, and GetItemById
        // returns null for them without querying.
        holding.SetRightHand(GetItemById((string)QueryValue("SELECT right_item FROM player_holding WHERE user_id = @p0;", userid)));
        holding.SetLeftHand(GetItemById((string)QueryValue("SELECT left_item FROM player_holding WHERE user_id = @p0;", userid)));
        return holding;
    }

    public Item GetItemByName(string item_name)
    {
        return ReadItem("SELECT " + ITEM_COLUMNS + " FROM items WHERE item_name = @p0;", item_name);
    }

    public Item GetItemById(string item_id)
    {
        // A null id returns null at once, which GetPlayerHolding relies on for empty hands.
        return item_id == null ? null : ReadItem("SELECT " + ITEM_COLUMNS + " FROM items WHERE item_id = @p0;", item_id);
    }

    private Item ReadItem(string sql, string value)
    {
        using (IDataReader r = Query(sql, value))
        {
            // Only the first row is read; no row gives null.
            if (!r.Read())
            {
                return null;
            }

            // Convert accepts whichever numeric type the provider returns for each column.
            return new Item(r.GetString(0), r.GetString(1), Convert.ToSingle(r.GetValue(2)), Convert.ToInt32(r.GetValue(3)),
                Convert.ToInt32(r.GetValue(4)), Convert.ToInt32(r.GetValue(5)), r.GetString(6));
        }
    }

    // The named item as the kind that the given table describes, or null when it is not of that kind.
    private T GetKindByName<T>(string item_name, string table, string column, Func<int, Item, T> make) where T : Item
    {
        Item item = GetItemByName(item_name);
        // Table and column are joined into the SQL text directly; the callers pass only fixed
        // literals.
        object kind = item == null ? null : QueryValue("SELECT " + column + " FROM " + table + " WHERE item_id = @p0;", item.item_id);
        return kind == null ? null : make(Convert.ToInt32(kind), item);
    }

    public Ore GetOreByName(string item_name)
    {
        return GetKindByName(item_name, "ores", "ore_type", (kind, item) => new Ore(kind, item));
    }

    public Ingot GetIngotByName(string item_name)
    {
        return GetKindByName(item_name, "ingots", "ingot_type", (kind, item) => new Ingot(kind, item));
    }

    public WoodLog GetWoodLogByName(string item_name)
    {
        return GetKindByName(item_name, "woodlogs", "woodlog_type", (kind, item) => new WoodLog(kind, item));
    }

    public Armor GetArmor(string item_id)
    {
        Item item = GetItemById(item_id);
        if (item == null)
        {
            return null;
        }

        // Null when the item exists but has no armor row.
        using (IDataReader r = Query("SELECT armor_type, armor_rating FROM armor WHERE item_id = @p0;", item_id))
        {
            return r.Read() ? new Armor(Convert.ToInt32(r.GetValue(0)), Convert.ToInt32(r.GetValue(1)), item) : null;
        }
    }

    public Weapon GetWeapon(string item_id)
    {
        Item item = GetItemById(item_id);
        // A weapon is recognised only by item_type equal to Item.TYPE_WEAPON; no further table is
        // read.
        return item == null || item.item_type != Item.TYPE_WEAPON ? null : new Weapon(item);
    }

    /// <summary>
    /// The recipe that makes the named item, or null when nothing makes it.
    /// </summary>
    public Recipe GetRecipeByName(string item_name)
    {
        LinkedList<Item> ingredients = new LinkedList<Item>();
        // ORDER BY r.rowid keeps the rows in insertion order. An ingredient needed twice has two
        // rows and so appears twice.
        foreach (string item_id in QueryIds("SELECT r.ingredient_id FROM recipes r JOIN items i ON i.item_id = r.item_id WHERE i.item_name = @p0 ORDER BY r.rowid;", item_name))
        {
            // An ingredient_id missing from items adds a null entry.
            ingredients.AddLast(GetItemById(item_id));
        }

        // No rows means nothing makes the item, so null instead of an empty recipe.
        return ingredients.Count == 0 ? null : new Recipe(ingredients);
    }

    private List<string> QueryIds(string sql, string value)
    {
        List<string> ids = new List<string>();
        using (IDataReader r = Query(sql, value))
        {
            while (r.Read())
            {
                // The first column of every row, read as a string.
                ids.Add(r.GetString(0));
            }
        }

        return ids;
    }
}
