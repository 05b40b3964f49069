/*
 * Resolves the weapon data for an item object at start by reading the name from the OdysseyItem on
 * the same object, looking up its id in the shared database and loading the weapon row for that
 * id. GetWeapon returns null until Start has run.
 */
using UnityEngine;

public class OdysseyWeapon : MonoBehaviour {

    Weapon weapon;// weapon represents the updated item weapon with implemented bonuses and base stats
    
	// Use this for initialization
	void Start () {
        OdysseyItem odi = this.GetComponent<OdysseyItem>();

        if(odi == null)
        {
            throw new System.Exception("This item doesn't have an OdysseyItem component!");
        }

        string item_name = odi.itemName;
        OdysseyDBM odbm = OdysseyDBM.odbm;

        if(odbm == null)
        {
            throw new System.Exception("Odyssey database is null!");
        }

        Item i = odbm.GetItemByName(item_name);

        if(i == null)
        {
            throw new System.Exception("There is not item with this name in the database: " + item_name);
        }

        weapon = odbm.GetWeapon(i.item_id);
	}
	
    public Weapon GetWeapon()
    {
        return weapon;
    }
}
