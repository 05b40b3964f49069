using System.Collections.Generic;

/// <summary>
/// The player's 4 × 3 grid of items; an empty slot is null.
/// </summary>
public class PlayerInventory
{
    public static readonly int ROWS = 4;
    public static readonly int COLS = 3;

    private Item[,] items = new Item[ROWS, COLS];

    public PlayerInventory()
    {
    }

    public PlayerInventory(PlayerInventory other)
    {
        ApplyChanges(other);
    }

    public Item Get(int row, int col)
    {
        return items[row, col];
    }

    public void Set(int row, int col, Item item)
    {
        items[row, col] = item;
    }

    public void Remove(int row, int col)
    {
        items[row, col] = null;
    }

    /// <summary>
    /// Puts the item in the first empty slot, row by row. Returns false when the inventory is full.
    /// </summary>
    public bool Add(Item item)
    {
        for (int row = 0; row < ROWS; row++)
        {
            for (int col = 0; col < COLS; col++)
            {
                if (items[row, col] == null)
                {
                    items[row, col] = item;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Adds up to count of the item and returns how many went in.
    /// </summary>
    public int Add(Item item, int count)
    {
        int added = 0;
        while (added < count && Add(item))
        {
            added++;
        }

        return added;
    }

    /// <summary>
    /// Removes one slot for every ingredient, or nothing and false when any is missing.
    /// </summary>
    public bool RemoveItems(LinkedList<Item> ingredients)
    {
        Item[,] left = (Item[,])items.Clone();
        foreach (Item ingredient in ingredients)
        {
            if (!RemoveFrom(left, ingredient))
            {
                return false;
            }
        }

        items = left;
        return true;
    }

    private static bool RemoveFrom(Item[,] grid, Item item)
    {
        for (int row = 0; row < ROWS; row++)
        {
            for (int col = 0; col < COLS; col++)
            {
                if (item.Equals(grid[row, col]))
                {
                    grid[row, col] = null;
                    return true;
                }
            }
        }

        return false;
    }

    public void ApplyChanges(PlayerInventory other)
    {
        items = (Item[,])other.items.Clone();
    }
}
