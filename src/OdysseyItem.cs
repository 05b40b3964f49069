/*
 * Attaches database item data to a scene object by its itemName, loading it lazily so GetItem
 * works even when it is called before this component's Start. Lookups throw when the database
 * singleton is missing or has no item with that name.
 */
using UnityEngine;
using System;

public class OdysseyItem : MonoBehaviour
{
    [Tooltip("This name MUST match the name in the item database.")]
    public string itemName;

    Item item;

    // Use this for initialization
    void Start()
    {
        if (item == null)
        {
            LoadItemInfo();
        }
    }

    public void LoadItemInfo()
    {
        OdysseyDBM odbm = OdysseyDBM.odbm;

        if (odbm == null)
        {
            throw new Exception("Item can't find database information!");
        }

        item = odbm.GetItemByName(this.itemName);

        if (item == null)
        {
            throw new Exception("There is not item with this name in the database: " + this.itemName);
        }
    }

    public Item GetItem()
    {
        if (item == null)
        {
            LoadItemInfo();
        }

        // Load a copy of this item into a new item class
        return new Item(item);
    }
}
