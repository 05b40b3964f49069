/*
 * Holds an armor item's slot type and rating on top of the shared Item data, with a default
 * constructor, a copy constructor and one that wraps an existing Item. Each constructor falls back
 * to ARMOR_NULL and a rating of -1 when it has nothing to copy from.
 */
using UnityEngine;

public class Armor : Item {
    public static readonly int ARMOR_NULL = 0;

    // damage_rating is stored in the modififers
    public static readonly int ARMOR_HELMET = 1;
    public static readonly int ARMOR_CHESTPIECE = 2;
    public static readonly int ARMOR_PANTS = 3;
    public static readonly int ARMOR_BOOTS = 4;
    public static readonly int ARMOR_GLOVES = 5;
    public static readonly int ARMOR_RING = 6;
    public static readonly int ARMOR_NECKLACE = 7;


    public int armor_type;
    public int armor_rating;

    public Armor() : base()
    {
        this.armor_type = ARMOR_NULL;
        this.armor_rating = -1;
    }
    
    public Armor(Armor armor) : base(armor)
    {
        // A null source is still passed to the base constructor; here only the armor fields get
        // the empty defaults.
        if (armor == null)
        {
            this.armor_type = ARMOR_NULL;
            this.armor_rating = -1;
        }
        else
        {
            this.armor_type = armor.armor_type;
            this.armor_rating = armor.armor_rating;
        }
    }

    public Armor(int type, int damage, Item i) : base(i)
    {
        if (i == null)
        {
            this.armor_type = ARMOR_NULL;
            this.armor_rating = -1;
        }
        else
        {
            this.armor_type = type;
            this.armor_rating = damage;
        }
    }
}
