using UnityEngine;
using System;

/// <summary>
/// Caches the database ore for the name on this object's OdysseyItem. Mineable reads it from its
/// prefab.
/// </summary>
public class OdysseyOre : MonoBehaviour {
    //This is the base item information, this does not include item modifications
    Ore ore;

	// Use this for initialization
	void Start () {
        if(ore == null)
        {
            LoadItemInfo();
        }
    }

    /// <summary>
    /// The OdysseyItem component is read before the database check and is required on the same
    /// object.
    /// </summary>
    public void LoadItemInfo()
    {
        OdysseyDBM odbm = OdysseyDBM.odbm;
        OdysseyItem ody = this.GetComponent<OdysseyItem>();
        string item_name = ody.itemName;
    
        if (odbm == null)
        {
            throw new Exception("Item can't find database information!");
        }

        ore = odbm.GetOreByName(item_name);

        if(ore == null)
        {
            throw new Exception("There is not item with this name in the database: " + item_name);
        }
    }

    /// <summary>
    /// Lazy load so GetOre works on an unstarted prefab. Returns a new Ore so callers cannot alter
    /// the cached one.
    /// </summary>
    public Ore GetOre()
    {
        if(ore == null)
        {
            LoadItemInfo();
        }

        // Load a copy of this item into a new item class
        return new Ore(ore);
    }
}
