/*
 * Adds a metal ingot type to the shared Item data, with constructors that copy another ingot or
 * wrap an Item and fall back to INGOT_NULL when given null.
 */
using UnityEngine;

public class Ingot : Item
{
    public static readonly int INGOT_NULL = 0;
    public static readonly int INGOT_TIN = 1;
    public static readonly int INGOT_COPPER = 2;
    public static readonly int INGOT_BRONZE = 3;
    public static readonly int INGOT_IRON = 4;
    public static readonly int INGOT_STEEL = 5;
    /// <summary>
    /// One past the last type value: INGOT_NULL through INGOT_STEEL take 0 to 5, so this is 6.
    /// </summary>
    public static readonly int ORE_COUNT = 6;

    public int ingot_type;

    public Ingot() : base()
    {
        this.ingot_type = INGOT_NULL;
    }

    public Ingot(Ingot ore) : base(ore)
    {
        if (ore == null)
        {
            this.ingot_type = INGOT_NULL;
        }
        else
        {
            this.ingot_type = ore.ingot_type;
        }
    }

    public Ingot(int ingot_type, Item i) : base(i)
    {
        if (i == null)
        {
            this.ingot_type = INGOT_NULL;
        }
        else
        {
            this.ingot_type = ingot_type;
        }
    }

    public override string ToString()
    {
        return "[ INGOT: " + base.ToString() + " ]";
    }
}
