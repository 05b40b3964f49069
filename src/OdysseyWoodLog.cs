/*
 * Loads wood log data from the shared database by its own woodlog_name field rather than through
 * an OdysseyItem, either at Start or on the first GetWoodLog call, whichever comes first. A
 * missing database or an unknown name throws, and later calls reuse the loaded log.
 */
using UnityEngine;
using System;

public class OdysseyWoodLog : MonoBehaviour
{
    [Tooltip("This name MUST match the name in the item database.")]
    public string woodlog_name;

    WoodLog woodlog;

    // Use this for initialization
    void Start()
    {
        if (woodlog == null)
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

        this.woodlog = odbm.GetWoodLogByName(this.woodlog_name);

        if (this.woodlog == null)
        {
            throw new Exception("There is no item with this name in the database: " + this.woodlog_name);
        }
    }

    public WoodLog GetWoodLog()
    {
        if (woodlog == null)
        {
            LoadItemInfo();
        }

        // Load a copy of this item into a new item class
        return new WoodLog(this.woodlog);
    }
}
