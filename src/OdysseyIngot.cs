using UnityEngine;
using System;

/// <summary>
/// Caches the database ingot for the name set on this object's OdysseyItem.
/// </summary>
public class OdysseyIngot : MonoBehaviour
{
    //This is the base item information, this does not include item modifications
    Ingot ingot;

    void Start()
    {
        if (ingot == null)
        {
            LoadItemInfo();
        }
    }

    /// <summary>
    /// The OdysseyItem component is read without a null check and is required on the same object.
    /// </summary>
    public void LoadItemInfo()
    {
        OdysseyDBM odbm = OdysseyDBM.odbm;

        if (odbm == null)
        {
            throw new Exception("Item can't find database information!");
        }

        OdysseyItem ody = this.GetComponent<OdysseyItem>();
        string item_name = ody.itemName;

        ingot = odbm.GetIngotByName(item_name);

        if (ingot == null)
        {
            throw new Exception("There is not item with this name in the database: " + item_name);
        }
    }

    /// <summary>
    /// Loads lazily so calls made before Start still work. Returns a new Ingot each call so callers
    /// never hold the cached one.
    /// </summary>
    public Ingot GetOre()
    {
        if (ingot == null)
        {
            LoadItemInfo();
        }

        // Load a copy of this item into a new item class
        return new Ingot(ingot);
    }
}
