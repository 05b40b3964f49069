using UnityEngine;

/// <summary>
/// This is a script for a instanced in game item.
/// The purpose of this is to create and use stacked items without
/// using all the system resources.
/// </summary>
[System.Serializable]
public class Item {

	/// <summary>
	/// Built through the copy constructor with a null source, so every field holds the "null"
	/// placeholder values.
	/// </summary>
	public static readonly Item null_item = new Item(null);	//denotes an invalid item

	public static readonly int TYPE_NULL = 0;
	public static readonly int TYPE_OTHER = 1;
	public static readonly int TYPE_WEAPON = 2;
	public static readonly int TYPE_ARMOR = 3;
	public static readonly int TYPE_PICKAXE = 4;
	public static readonly int TYPE_WOODAXE = 5;
	public static readonly int TYPE_HOE = 6;
	public static readonly int TYPE_ORE = 7;
	public static readonly int TYPE_INGOT = 8;
	public static readonly int TYPE_WOODLOG = 9;
	/// <summary>
	/// TYPE_INGREDIENT shares the value 9 with TYPE_WOODLOG, so an item_type of 9 cannot tell the
	/// two apart.
	/// </summary>
	public static readonly int TYPE_INGREDIENT = 9;

	public static readonly int MATERIAL_NULL = 0;
	public static readonly int MATERIAL_WOOD = 1;
	public static readonly int MATERIAL_STONE = 2;
	public static readonly int MATERIAL_BRONZE = 3;
	public static readonly int MATERIAL_IRON = 4;
	public static readonly int MATERIAL_STEEL = 5;
	public static readonly int MATERIAL_COUNT = 6;

	public string item_id;		//unique item id
	public string item_name;
	public float item_weight;
	public int item_value;
	public int item_type;
	public int item_material;
	public string item_prefab;

	public Item(string item_id, string item_name, float item_weight, int item_value, int item_type, int item_material, string item_prefab){
		this.item_id = item_id;
		this.item_name = item_name;
		this.item_weight = item_weight;
		this.item_value = item_value;
		this.item_type = item_type;
		this.item_material = item_material;
		this.item_prefab = item_prefab;
	}

	public Item(Item i){
		// A null source gives the same placeholder item as the parameterless constructor, not an
		// exception.
		if (i == null) {
			item_id = "null";
			item_name = "null";
			item_prefab = "null";
			item_value = 0;
			item_type = TYPE_NULL;
			item_material = MATERIAL_NULL;
			item_weight = 0f;
			return;
		}
		item_id = i.item_id;
		item_name = i.item_name;
		item_weight = i.item_weight;
		item_value = i.item_value;
		item_type = i.item_type;
		item_material = i.item_material;
		item_prefab = i.item_prefab;
	}

	public Item(){
		item_id = "null";
		item_name = "null";
		item_prefab = "null";
		item_value = 0;
		item_type = TYPE_NULL;
		item_material = MATERIAL_NULL;
		item_weight = 0f;
	}

	//auto generated to string
	public override string ToString()
	{
		// Type and material are left out of the text, so two items can print the same yet not be
		// equal.
		return "[ITEM UUID: " + item_id + " NAME: "+item_name+" WEIGHT: "+item_weight+" VALUE: "+item_value+" PREFAB: "+item_prefab+"]";
	}

	//Equality
	public override bool Equals(object obj)
	{
		// Check for null values and compare run-time types.
		if (obj == null || !(obj is Item))
			return false;
		else {
			Item temp = (Item)obj;
			// Every field must match, including the float weight by exact comparison, so 0.1f and
			// a computed 0.1000001f count as different items.
			if (temp.item_id == item_id
				&& temp.item_name == item_name
				&& temp.item_prefab == item_prefab
				&& temp.item_value == item_value
				&& temp.item_type == item_type
				&& temp.item_material == item_material
				&& temp.item_weight == item_weight) {
				
				return true;
			} else
				return false;
		}
	}

	/// <summary>
	/// Items that Equals reports as equal share their id, so they hash alike.
	/// </summary>
	public override int GetHashCode(){
		return item_id.GetHashCode ();
	}
}
